using UnityEngine;
using Mirror;

public class OwnershipManager : NetworkBehaviour
{
    public NetworkIdentity targetObject;

    public override void OnStartClient()
    {
        base.OnStartClient();

        // Sahiplik istemek için komut gönder
        if (isOwned)
        {
            CmdRequestOwnership();
        }
    }

    [Command]
    void CmdRequestOwnership()
    {
        // Eğer nesne zaten sahipleniliyorsa, sahipliği en son bağlanan istemciye devret
        if (targetObject != null)
        {
            targetObject.RemoveClientAuthority();
            targetObject.AssignClientAuthority(connectionToClient);
        }
    }
}

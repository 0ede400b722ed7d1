using DG.Tweening;
using UnityEngine;

public class PlayerCamControll : MonoBehaviour
{

    public Transform camParent;
    public void CrounchCamChange(float x, float y)
    {
        camParent.DOLocalMoveY(x, y);
    }
}

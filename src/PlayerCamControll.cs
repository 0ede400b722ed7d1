/*
 * Moves the camera parent to a local height over a duration using a DOTween tween.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerCamControll : MonoBehaviour
{

    public Transform camParent;
    public void CrounchCamChange(float height, float duration)
    {
        camParent.DOLocalMoveY(height, duration);
    }
}

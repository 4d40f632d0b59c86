/*
 * Base grid occupant with cell coordinates and a HandleMove hook that does nothing here.
 */
using UnityEngine;

public class GridObject : MonoBehaviour
{
    public int PosX;
    public int PosY;

    public virtual void HandleMove()
    {

    }
}

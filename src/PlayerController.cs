/*
 * Exposes the player through the static Instance, set in Awake, so the last copy to wake is the
 * one found.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;

    private void Awake()
    {
        Instance = this;
    }
}

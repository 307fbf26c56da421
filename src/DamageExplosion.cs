using UnityEngine;

/// <summary>
/// One hit of a void's blast. Each enable hits at most once: the next Update disables the
/// component again, and kills the player if they stand within radius and SceneData.CanDie is set.
/// </summary>
public class DamageExplosion : MonoBehaviour
{
    public float radius = 1f;

    private void Update()
    {
        enabled = false;

        PlayerController player = PlayerController.Instance;

        if (SceneData.CanDie && player && Vector2.Distance(transform.position, player.transform.position) <= radius)
        {
            player.gameObject.SetActive(false);
        }
    }
}

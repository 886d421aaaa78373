using UnityEngine;

/// <summary>
/// Singleton holding the state of the world that the player's actions raise.
/// </summary>
public class gameStateManager : MonoBehaviour
{
    public float currentEnvironmentDestroyState;
    public float currentPollutionState;
    public int currentFoodState;

    public static gameStateManager instance = null;

    private void Awake()
    {
        if (instance == null) { instance = this; }
        else if (instance != this) { Destroy(gameObject); }

        DontDestroyOnLoad(this.gameObject);
    }
}

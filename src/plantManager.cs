/*
 * Plays one random plant-death sound once, when energyStock reaches zero or below.
 */
using UnityEngine;


public class plantManager : MonoBehaviour
{
    public float energyStock;
    private bool dead;

    private void Start()
    {
        dead = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if(energyStock <= 0 && !dead)
        {
            soundManager.instance.RandomizeSfx(soundManager.instance.plantDeath1, soundManager.instance.plantDeath2, soundManager.instance.plantDeath3);
            // Setting the flag stops the sound from repeating every frame.
            dead = true ; 
        }
    }
}

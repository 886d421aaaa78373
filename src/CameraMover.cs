/*
 * Moves the camera to follow the Player-tagged object horizontally at z -10, and lifts it only
 * once the player rises past currentjumpLimit.
 */
using UnityEngine;

public class cameraMover : MonoBehaviour
{
  private GameObject player;
  private Vector3 pos;
  public float currentCameraY;
  public float currentjumpLimit;
    // Start is called before the first frame update
    void Start()
    {
      currentjumpLimit = 2.5f;
      pos = new Vector3(0f, 0f, -10f);
      player = GameObject.FindWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
      pos.x = player.transform.position.x;

      // With limit 2.5, a player at y 4 puts the camera at y 1.5, so the camera trails the player
      // by the limit.
      if(player.transform.position.y >= currentjumpLimit){
        pos.y = player.transform.position.y - currentjumpLimit;
      }

      if(player.transform.position.y < currentjumpLimit){
        // Below the limit the camera holds the inspector-set currentCameraY.
        pos.y = currentCameraY;
      }

      transform.position = pos;
    }

    void OnTriggerEnter2D(Collider2D Ymodifier){
        if(Ymodifier.gameObject.tag == "Ymodifier1")
        {
            pos.y = currentCameraY;
        }

    }
}

/*
 * Trigger volume that flags Creature-tagged objects as grounded on entry and ungrounded on exit,
 * through their crowdMover.
 */
using UnityEngine;

public class groundManager : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Creature")
        {
            // The creature must carry a crowdMover component.
            collision.gameObject.GetComponent<crowdMover>().isGrounded = true;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Creature")
        {
            collision.gameObject.GetComponent<crowdMover>().isGrounded = false;
        }
        }
    }

/*
 * Drives the main menu buttons. Each button is an object found by its exact name ("Jouer",
 * "Crédit", "Quitter"), and its Image sprite is swapped between default, hover and clicked
 * versions. Hover and exit handlers only change sprites. Click handlers set the clicked sprite,
 * then load a scene or quit. Every handler repeats the GameObject.Find lookup rather than caching
 * the Image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class menu : MonoBehaviour {

    public AudioClip main;

    public Sprite jouerDefault;
    public Sprite jouerOnhover;
    public Sprite jouerClique;
    public Sprite creditDefault;
    public Sprite creditOnHover;
    public Sprite creditClique;
    public Sprite quitterDefault;
    public Sprite quitterOnHover;
    public Sprite quitterClique;
    // Start is called before the first frame update

    void Start(){
        // Makes the AudioSource on this same object loop.
        GetComponent<AudioSource>().loop = true;
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void play(){
        // GameObject.Find matches only active objects, and the name must match exactly, accent
        // included.
        GameObject jouer = GameObject.Find("Jouer");
        Image image = jouer.GetComponent<Image>();
        image.sprite = jouerClique;
        // The clicked sprite is set just before the scene load replaces the menu.
        SceneManager.LoadScene("Game");
        Debug.Log("yooo");
    }

    public void credit(){
        GameObject credit = GameObject.Find("Crédit");
        Image image = credit.GetComponent<Image>();
        image.sprite = creditClique;
        SceneManager.LoadScene("Crédit");
        Debug.Log("yooo");
    }

    /// <summary>
    /// Loads the scene named "menu", whichever scene is currently open.
    /// </summary>
    public void men(){
        SceneManager.LoadScene("menu"); 
    }

    public void quit() {
        GameObject quitter = GameObject.Find("Quitter");
        Image image = quitter.GetComponent<Image>();
        image.sprite = quitterClique;
        // Quitting runs through a coroutine so the clicked sprite stays visible for 1.5 seconds
        // first. Application.Quit has no effect inside the editor.
        StartCoroutine(quitAfterDelay());
    }

    private IEnumerator quitAfterDelay() {
        yield return new WaitForSeconds(1.5f);
        Application.Quit();
    }

    public void onHoverJouer(){
         GameObject jouer = GameObject.Find("Jouer");
         Image image = jouer.GetComponent<Image>();
         image.sprite = jouerOnhover;
    }

        public void onHoverCredit(){
         GameObject credit = GameObject.Find("Crédit");
         Image image = credit.GetComponent<Image>();
         image.sprite = creditOnHover;
    }

        public void onExitJouer(){
         GameObject jouer = GameObject.Find("Jouer");
         Image image = jouer.GetComponent<Image>();
         image.sprite = jouerDefault;
    }

        public void onExitCredit(){
         GameObject credit = GameObject.Find("Crédit");
         Image image = credit.GetComponent<Image>();
         image.sprite = creditDefault;
    }

        public void onExitQuitter(){
         GameObject quitter = GameObject.Find("Quitter");
         Image image = quitter.GetComponent<Image>();
         image.sprite = quitterDefault;
    }

        public void onHoverQuitter(){
         GameObject quitter = GameObject.Find("Quitter");
         Image image = quitter.GetComponent<Image>();
         image.sprite = quitterOnHover;
    }
}

/*
 * One stage button on the selection screen; main sets its fields right after instantiating it.
 * Start shows the stage sprite and saved time, or, when locked, greys the button, shows its first
 * child and hides the timer. A click saves the stage choice through main, plays the fade and loads
 * the match scene one second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class stageIconScript : MonoBehaviour
{
    public int stageIndex;
    public float stageTime;
    public Sprite[] stageSprites;
    public bool locked;
    public GameObject timer;
    private GameObject mainscript;
    private time timerScript;
    private cameraScript cam;

    private void Start()
    {
        mainscript = GameObject.Find("main");
        cam = GameObject.Find("Main Camera").GetComponent<cameraScript>();
        timerScript = timer.GetComponent<time>();
        timerScript.t = stageTime;
        // stageIndex indexes stageSprites directly, so entry 0 is the placeholder's sprite.
        GetComponent<SpriteRenderer>().sprite = stageSprites[stageIndex];
        if (locked)
        {
            GetComponent<SpriteRenderer>().color = Color.gray;
            transform.GetChild(0).gameObject.SetActive(true);
            timer.SetActive(false);
        }
    }
    private void OnMouseUpAsButton()
    {
        // GameObject.Find returns only active objects, so an active fade blocks the click, as does
        // a moving camera.
        if (!locked && !cam.moving && GameObject.Find("fade") == null)
        {
            mainscript.GetComponent<main>().SaveGameData(stageIndex);
            mainscript.GetComponent<AudioSource>().Play();
            mainscript.GetComponent<main>().fadeinpls();
            Invoke("loadscene", 1f);
        }
    }
    private void loadscene()
    {
        SceneManager.LoadScene("match3");
    }
}

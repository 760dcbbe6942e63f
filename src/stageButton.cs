/*
 * Dims the sprite to 30% alpha when the stage is unavailable; clicking an available one plays a
 * click at the sfx object's volume, starts the fade-out animation and loads the stage selection
 * scene a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class stageButton : MonoBehaviour
{
    public GameObject sfx;

    public GameObject fade;
    public RuntimeAnimatorController fadeout;
    public bool stageexist;
    // Start is called before the first frame update
    void Start()
    {
        Color alpha = Color.white;
        alpha.a = 0.3f;
        if (!stageexist){
            this.GetComponent<SpriteRenderer>().color = alpha;
        }
        else{
            this.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    void OnMouseDown()
    {
        // While the fade object stays active it blocks further clicks, so the load is scheduled
        // once.
        if (stageexist && !fade.activeSelf){
        this.GetComponent<SpriteRenderer>().color = Color.gray;
        this.GetComponent<AudioSource>().volume = sfx.GetComponent<AudioSource>().volume;
        this.GetComponent<AudioSource>().Play();

        fade.GetComponent<Animator>().runtimeAnimatorController = fadeout;
        fade.SetActive(true);
        Invoke("stageSelectionLoad", 1f);
        }
    }
    void stageSelectionLoad(){
        SceneManager.LoadScene("stageSelect");
    }
}

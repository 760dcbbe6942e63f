/*
 * Opens the shop scene on click when shopexist is set. Otherwise the button is drawn at 0.3 alpha
 * and clicks do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class shopButton : MonoBehaviour
{
    public GameObject sfx;
    public GameObject fade;
    public RuntimeAnimatorController fadeout;
    public bool shopexist;
    private void Start()
    {
        Color alpha = Color.white;
        alpha.a = 0.3f;
        if (!shopexist) GetComponent<SpriteRenderer>().color = alpha;
        else GetComponent<SpriteRenderer>().color = Color.white;
    }
    private void OnMouseDown()
    {
        // The active fade blocks repeat clicks during the one-second wait.
        if (shopexist && !fade.activeSelf)
        {
            GetComponent<SpriteRenderer>().color = Color.gray;
            // Plays at the current sfx level, which is 0 when muted.
            GetComponent<AudioSource>().volume = sfx.GetComponent<AudioSource>().volume;
            GetComponent<AudioSource>().Play();
            fade.GetComponent<Animator>().runtimeAnimatorController = fadeout;
            fade.SetActive(true);
            Invoke("shopLoad", 1f);
        }
    }
    private void shopLoad()
    {
        SceneManager.LoadScene("shop");
    }

}

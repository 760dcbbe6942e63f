/*
 * Error prompt: a click plays the fade and loads the start scene after 0.5 s, where a missing save
 * file is created.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class somethingWentWrong : MonoBehaviour
{
    public GameObject fade;
    public RuntimeAnimatorController fadein;

    private void OnMouseDown()
    {
        fade.GetComponent<Animator>().runtimeAnimatorController = fadein;
        fade.SetActive(true);
        Invoke("loadstart", 0.5f);
    }
    private void loadstart()
    {
        SceneManager.LoadScene("start");
    }
}

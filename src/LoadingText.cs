/*
 * Animates a Loading label after Start by cycling through zero to three dots, one step every half
 * second, so a full cycle takes two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingText : MonoBehaviour
{

    public Text _loadingText;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(UpdateText(0.5f));
    }

    // Update is called once per frame
    void Update()
    {

    }

    public IEnumerator UpdateText(float secs)
    {
        // The loop ends once the Text reference is null or its object is destroyed, which ends the
        // coroutine.
        while (_loadingText != null)
        {
            _loadingText.text = "Loading";
            yield return new WaitForSeconds(secs);
            _loadingText.text = "Loading.";
            yield return new WaitForSeconds(secs);
            _loadingText.text = "Loading..";
            yield return new WaitForSeconds(secs);
            _loadingText.text = "Loading...";
            yield return new WaitForSeconds(secs);
        }
    }

}

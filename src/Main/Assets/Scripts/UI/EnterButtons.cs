/*
 * An empty MonoBehaviour whose constructor, Start and Update all do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;

public class EnterButtons : MonoBehaviour
{
    public EnterButtons()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}

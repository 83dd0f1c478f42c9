/*
 * Panel whose only behavior is closing itself through the base DestroyIt.
 */
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class AuthorizePanel : Panel
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void DestroyPanel()
    {
        DestroyIt();
    }
}

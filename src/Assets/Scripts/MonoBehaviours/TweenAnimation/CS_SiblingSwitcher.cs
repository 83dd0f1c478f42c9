/*
 * Moves this object to a given position among its siblings.
 */
using UnityEngine;

public class SiblingSwitcher: MonoBehaviour
{
    public void SetSiblingIndex(int index)
    {
        this.GetComponent<Transform>().SetSiblingIndex(index);
    }
}

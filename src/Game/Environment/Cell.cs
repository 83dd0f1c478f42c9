using UnityEngine;

public class Cell : MonoBehaviour
{
    public int id;
}

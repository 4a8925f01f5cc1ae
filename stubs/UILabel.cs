// A plain stand-in for NGUI's label, not NGUI: a component that holds the text it shows.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

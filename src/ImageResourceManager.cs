/*
 * Holds inspector-assigned textures for connection, funds and gold messages.
 */
using UnityEngine;


public class ImageResourceManager : MonoBehaviour
{
    public Texture2D imgConnectionInterrupted;
    public Texture2D imgNoFunds;
    public Texture2D imgPirateInGold;

    // Use this for initialization
    void Start()
    {

    }
}

/*
 * Keeps shape settings (both sides, passes, divisions, width, height) as inspector fields next to
 * a Ferr2D_Path, and gives cached access to that path component on the same GameObject.
 */
using UnityEngine;

public class Ferr2dToolExtension : MonoBehaviour
{
    private Ferr2D_Path _ferr2dPath;

    [SerializeField] public bool shapeBothSides;
    [SerializeField] public float shapePasses = 1f;
    [SerializeField] public int shapeDivisions = 12;
    [SerializeField] public float shapeWidth = 3f;
    [SerializeField] public float shapeHeight = 2f;

    public Ferr2D_Path ferr2dPath
    {
        get
        {
            // Looked up on first access and cached. While it is null, each access looks it up
            // again.
            if (this._ferr2dPath == null)
            {
                this._ferr2dPath = GetComponent<Ferr2D_Path>();
            }
            return this._ferr2dPath;
        }
    }

    void Start()
    {
    }
}

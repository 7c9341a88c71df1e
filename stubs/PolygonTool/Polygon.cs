// Stand-in for the polygon tool plug-in (Polygon): a stand-in component that holds nothing, since
// the game only looks it up beside PolygonToolExtension.
using UnityEngine;

public class Polygon : MonoBehaviour
{
}

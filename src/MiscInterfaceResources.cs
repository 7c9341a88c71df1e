/*
 * Exposes a login button reference for other interface code to use.
 */
using UnityEngine;

public class MiscInterfaceResources : MonoBehaviour
{
	public tk2dUIItem buttonFacebookLogin;
}

/*
 * An empty MonoBehaviour with no members, adding no behaviour when attached.
 */
using UnityEngine;

public class RopeBridge : MonoBehaviour
{
}

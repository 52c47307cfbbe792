/*
 * An empty component; it adds no behaviour to its GameObject.
 */
using UnityEngine;

public class IPLocationService : MonoBehaviour
{
}

/*
 * Serialized list of grid cells that a block object occupies.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseBlock : MonoBehaviour
{
    public List<Vector3Int> spaces;
}

/*
 * Objects that react to a slash at a given Vector3 position.
 */
using UnityEngine;

public interface ISlashable
{
    void Slash(Vector3 position);
}

/*
 * Lists implement this to be told when they become visible or invisible.
 */
using UnityEngine;

public interface IDynamicList
{
	
	void Visible();
	void Invisible();
}

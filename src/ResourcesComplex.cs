/*
 * Collects downloaded byte arrays under string keys while counting down the responses still
 * expected; Resume logs each key.
 */
using System.Collections.Generic;

public class ResourcesComplex
{
	public int amount;
	public Dictionary<string, byte[]> objects = new Dictionary<string, byte[]>();

	public ResourcesComplex(int amount)
	{
		this.amount = amount;
	}

	public void Add(string s, byte[] o)
	{
		objects.Add(s,o);
	}

	public void Resume()
	{
		foreach (var key in objects.Keys)
		{
			Extensions.Log(key,"");
		}
	}
}

/*
 * Games start from an integer value and report back through a callback that takes any number of
 * objects.
 */
using UnityEngine;
using PELVIREX;

public interface IEntertiment
{
    void StartGame(int value, ParamsMethod Callback);
}

/*
 * Shared delegate types, so callbacks across the app use one signature for each payload. Payloads
 * include nothing, primitives, textures, colour arrays, JSON and progress counts, and some
 * delegates return a bool, colours or a texture.
 */
using PELVIREX;
using UnityEngine;
using System.Collections;
using SimpleJSON;

namespace PELVIREX
{
    public delegate void VoidMethod();

    public delegate void StringMethod(string s);
    public delegate void IntMethod(int i);
    public delegate void BoolMethod(bool b);
    public delegate void FloatMethod(float f);

    public delegate void Texture2DMethod(Texture2D t);

    public delegate void BoolTexture2DMethod(bool b, Texture2D t);

    public delegate void Texture2DObjMethod(Texture2D t, object o);

    public delegate bool ReturnBoolMethod();

    public delegate Color32[] ReturnColors32Method();

    public delegate void Colors32Method(Color32[] colors);

    public delegate void ColorsMethod(Color[] colors);

    public delegate Texture2D ReturnTexture2DMethod();

    public delegate void ResponseMethod(bool success, object data);
    /// <summary>
    /// Because of params, callers may pass any number of arguments or one object array.
    /// </summary>
    public delegate void ParamsMethod(params object[] objects);

    public delegate void JsonMethod(JSONObject json);

    public delegate void FilesProgressMethod(float progress, int counter, int all);

    public delegate void ColorCallBack(Color color);

    /// <summary>
    /// Inside the PELVIREX namespace, the name Coroutine resolves to this delegate rather than to
    /// UnityEngine.Coroutine.
    /// </summary>
    public delegate IEnumerator Coroutine();
}

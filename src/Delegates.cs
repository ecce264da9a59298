/*
 * Callback signatures that take nothing, an int, an object, a GameObject or a MapObject.
 */
using UnityEngine;

public delegate void DelegateMapData(MapObject mapObj);
public delegate void CloseDelegate(GameObject self);
public delegate void DelegateParamObject(object param);
public delegate void DelegateParam0();
public delegate void DelegateParamInt(int param);
public delegate void DelegateParamGo(GameObject go);

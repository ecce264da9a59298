using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Menu page 2: the minimap's dots and the hoglet mirrored with big (size 1) icons while shown. A
/// tap sends the hoglet to that point of the ±720 map, snapping to a dot near it.
/// </summary>
public class PanelMiniMap : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private GameObject dotPrefab;
    [SerializeField]
    private MapObject hoglet;

    Dictionary<MapObject, MapObject> mirrorDic = new Dictionary<MapObject, MapObject>();

    private void OnEnable()
    {
        foreach (KeyValuePair<MapObject, MapObject> item in mirrorDic)
        {
            Destroy(item.Value.gameObject);
        }
        mirrorDic.Clear();

        PanelPlay.Instance.OnCreatedMapData = OnCreatedMapData;
        PanelPlay.Instance.OnDeletedMapData = OnDeletedMapData;
        PanelPlay.Instance.OnUpdateHogletMapData = OnUpdateHogletMapData;

        hoglet.Show(EMapType.Hoglet, 1);
        foreach (MapObject dot in PanelPlay.Instance.dotList)
        {
            OnCreatedMapData(dot);
        }
        OnUpdateHogletMapData();
    }

    private void OnDisable()
    {
        PanelPlay.Instance.OnCreatedMapData = null;
        PanelPlay.Instance.OnDeletedMapData = null;
        PanelPlay.Instance.OnUpdateHogletMapData = null;
    }

    void OnCreatedMapData(MapObject dot)
    {
        GameObject go = Instantiate(dotPrefab);
        go.transform.SetParent(transform);
        go.transform.localScale = Vector3.one;
        MapObject mirror = go.GetComponent<MapObject>();
        mirror.Show(dot.mapType, 1);
        mirror.SetPosition(dot.px, dot.py);
        mirrorDic[dot] = mirror;
    }

    /// <summary>
    /// A null dot means only that the hoglet reached its target.
    /// </summary>
    void OnDeletedMapData(MapObject dot)
    {
        MapObject mirror;
        if (dot != null && mirrorDic.TryGetValue(dot, out mirror))
        {
            mirrorDic.Remove(dot);
            Destroy(mirror.gameObject);
        }
    }

    void OnUpdateHogletMapData()
    {
        hoglet.SetPosition(PanelPlay.Instance.dot_hoglet.px, PanelPlay.Instance.dot_hoglet.py);
    }

    /// <summary>
    /// Size-1 icons put 720 map units at 100 local units.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Vector3 local = (Vector3)eventData.position - transform.position;
        float x = Mathf.Max(-720f, Mathf.Min(720f, local.x * 720f / 100f));
        float y = Mathf.Max(-720f, Mathf.Min(720f, local.y * 720f / 100f));
        PanelPlay.Instance.Target = new Vector2(x, y);
    }
}

/*
 * Keeps every Renderer on this GameObject drawn with the serialized sorting layer name and order.
 * Awake and OnValidate pass the stored values through the property setters, which store each value
 * and copy it to every Renderer, so Inspector edits and code changes take effect at once, in edit
 * mode too.
 */
using UnityEngine;

[RequireComponent( typeof( Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour {
    [SerializeField]
    [SortingLayerAttribute]
    private string layerName = "Default";

    [SerializeField]
    private int orderInLayer;

    private Renderer _renderer;

    void Awake() {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    void OnValidate() {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    public string LayerName {
        get {
            return layerName;
        }
        set {
            layerName = value;
            foreach( var renderer in GetComponents<Renderer>()) {
                renderer.sortingLayerName = layerName;
            }
        }
    }

    public int OrderInLayer {
        get {
            return orderInLayer;
        }
        set {
            orderInLayer = value;
            foreach( var renderer in GetComponents<Renderer>()) {
                renderer.sortingOrder = orderInLayer;
            }
        }
    }
}

/// <summary>
/// Empty marker attribute placed on layerName; it adds no behaviour of its own here.
/// </summary>
internal class SortingLayerAttribute : PropertyAttribute {}

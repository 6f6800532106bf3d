/*
 * Shared MonoBehaviour base that shows or hides an object by switching every Renderer and Collider
 * under its transform on or off. It also gives subclasses static access to the Backbone singleton
 * and to the stringSafe SS lookups. The renderer and collider arrays are gathered on first access
 * and then reused, so Show and Hide act only on the children that existed at that moment.
 * ShowFresh and HideFresh gather them again before switching.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigPharmaBase: MonoBehaviour
{
    private Renderer[] _rendererArray;
    private Collider[] _colliders;
    
    /// <summary>
    /// Filled on first read from GetComponentsInChildren, which includes this object's own
    /// components and skips inactive children. Children added later are not picked up until a Fresh
    /// call replaces the cache.
    /// </summary>
    public Renderer[] rendererArray {
        get {
            if (_rendererArray == null) {
                _rendererArray = transform.GetComponentsInChildren<Renderer>();
            }
            return _rendererArray;
        }
    }
    
    public Collider [] colliders {
        get {
            if (_colliders == null) {
                _colliders = transform.GetComponentsInChildren<Collider>();
            }
            return _colliders;
        }
    }

    /// <summary>
    /// Every read goes to SingletonPrefab&lt;Backbone&gt;.instance, and the empty private setter
    /// throws away anything assigned to it.
    /// </summary>
    public static Backbone backbone {
        get { return SingletonPrefab<Backbone>.instance; }
        private set {}
    }
    
    public static string SS(string s)
    {
        return backbone.store.stringSafe.SS(s);
    }
    
    public static string SS(string s, params string[] inserts)
    {
        return backbone.store.stringSafe.SS(s, inserts);
    }
    
    /// <summary>
    /// Turns the list into an array and forwards the call the same way as the params overload.
    /// </summary>
    public static string SS(string s, List<string> inserts)
    {
        return backbone.store.stringSafe.SS(s, inserts.ToArray());
    }
    
    public void Show()
    {
        if (rendererArray != null) {
            foreach(Renderer r in rendererArray) {
                r.enabled = true;
            }
        } else {
            Debug.LogWarning("Warning: BigPharmaBase.Show() called, does not any renderers. Type = " + GetType() + ", Name = " + name);
        }
        
        foreach(Collider c in colliders) {
            c.enabled = true;
        }
    }
    
    public void Hide()
    {
        if (rendererArray != null) {
            foreach(Renderer r in rendererArray) {
                r.enabled = false;
            }
        } else {
            Debug.LogWarning("Warning: BigPharmaBase.Hide() called, does not any renderers. Type = " + GetType() + ", Name = " + name);
        }
        
        foreach(Collider c in colliders) {
            c.enabled = false;
        }
    }
    
    public void ShowFresh()
    {
        // Querying again replaces both caches, so later Show and Hide calls also see the new
        // children.
        _rendererArray = transform.GetComponentsInChildren<Renderer>();
        _colliders = transform.GetComponentsInChildren<Collider>();
        
        foreach(Renderer r in rendererArray) {
            r.enabled = true;
        }
        
        foreach(Collider c in colliders) {
            c.enabled = true;
        }
    }
    
    public void HideFresh()
    {
        _rendererArray = transform.GetComponentsInChildren<Renderer>();
        _colliders = transform.GetComponentsInChildren<Collider>();
        
        foreach(Renderer r in rendererArray) {
            r.enabled = false;
        }
        
        foreach(Collider c in colliders) {
            c.enabled = false;
        }
    }
    
    public void RemoveTweens()
    {
        Go.killAllTweensWithTarget(transform);
    }
}

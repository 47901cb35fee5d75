// Stand-in for the Futile sprite library. Nothing renders: sprites and containers are plain
// objects whose fields can be read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FAtlasElement
{
    public string name;
}

public class FAtlasManager
{
    /// <summary>
    /// Any name gives a new element here, unlike Futile, which throws when no loaded atlas holds an
    /// element with that name.
    /// </summary>
    public FAtlasElement GetElementWithName(string elementName) => new() { name = elementName };
}

public static class Futile
{
    public static FAtlasManager atlasManager = new();
}

public class FSprite
{
    public FAtlasElement element;
    public FContainer container;
    public float x;
    public float y;
    public float scale = 1f;
    public float scaleX = 1f;
    public float scaleY = 1f;
    public float rotation;
    public float alpha = 1f;
    public float anchorY = 0.5f;
    public bool isVisible = true;
    public Color color = Color.white;

    public FSprite(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName)) { }

    public FSprite(FAtlasElement element)
    {
        this.element = element;
    }

    public void RemoveFromContainer()
    {
        container?.children.Remove(this);
        container = null;
    }
}

public class FContainer
{
    public List<FSprite> children = new();

    public void AddChild(FSprite node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }
}

public static class RXRandom
{
    private static readonly Random random = new();

    public static int Range(int low, int high) => random.Next(low, high);
    public static float Range(float low, float high) => low + (float)random.NextDouble() * (high - low);
}

/*
 * Builds UI objects in code: newImage makes an Image object, parents and resets it through
 * InitGameObj, then assigns a sprite from ResAb.
 */
using UnityEngine;
using UnityEngine.UI;

public class UguiMaker
{
    public static void InitGameObj(GameObject obj, Transform parent, string name, Vector3 pos, Vector3 scale)
    {
        obj.name = name;
        // Position and scale are set after parenting, so they end up relative to the new parent
        // whatever the object's earlier placement.
        obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
        obj.transform.localScale = scale;
    }

    public static Image newImage(string name, Transform parent, string abName, string spriteName, bool setNativeSize)
    {
        Image image = new GameObject(name).AddComponent<Image>();
        InitGameObj(image.gameObject, parent, name, Vector3.zero, Vector3.one);
        image.sprite = ResAb.LoadSprite(abName, spriteName);
        if (setNativeSize) image.SetNativeSize();
        return image;
    }
}

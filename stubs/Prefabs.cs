// Stand-ins of the three prefabs that the scripts load (prefab/prefab_earth/...): each builds just
// the objects, components, fields and button wiring that the scripts find or read. The art is not
// rebuilt; what a scene's saved button wiring does is done by AddPersistentListener.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Prefabs
    {
        internal static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>
        {
            { "prefab/prefab_earth/Scene", Scene },
            { "prefab/prefab_earth/prefab_earth", EarthModel },
            { "prefab/prefab_earth/space_particle", () => new GameObject("space_particle") },
        };

        private static GameObject Child(Transform parent, string name, bool rect = true)
        {
            var go = new GameObject(name);
            if (rect) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent);
            return go;
        }

        private static Button NewButton(Transform parent, string name, UIControl target, string method)
        {
            Button button = Child(parent, name).AddComponent<Button>();
            button.onClick.AddPersistentListener(target, method);
            return button;
        }

        private static GameObject Scene()
        {
            var root = new GameObject("Scene");
            root.AddComponent<EarthControl>();
            GameObject camera = Child(root.transform, "Main Camera", false);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Child(camera.transform, "back_mask", false);
            Child(camera.transform, "CameraRender", false).AddComponent<Camera>();

            GameObject ui = Child(root.transform, "UI");
            UIControl control = ui.AddComponent<UIControl>();
            Transform list = NewButton(ui.transform, "countryList", control, "OnClkCountryList").transform;
            Child(list, "Text").AddComponent<Text>();
            Child(list, "updown").AddComponent<Image>();
            Child(Child(Child(list, "selectCountry").transform, "Mask").transform, "flag").AddComponent<Image>();
            Child(ui.transform, "Text").AddComponent<Text>();

            control.countryScrollView = Child(ui.transform, "countryScrollView");
            control.countryScrollView.SetActive(false);
            control.countryContext = (RectTransform)Child(Child(control.countryScrollView.transform, "Viewport").transform, "Content").transform;
            GameObject item = Child(control.countryContext, "item");
            item.SetActive(false);
            Child(item.transform, "Text").AddComponent<Text>();
            Child(item.transform, "Image").AddComponent<Image>();
            Child(item.transform, "btn").AddComponent<Button>();

            control.hideMask = NewButton(ui.transform, "hideMask", control, "OnClkHideMask");
            control.hideMask.gameObject.SetActive(false);
            control.airPlaneButton = NewButton(ui.transform, "airPlaneButton", control, "OnClkAirPlane");
            control.airPlaneButton.gameObject.AddComponent<Image>();

            Child(root.transform, "EventSystem", false).AddComponent<EventSystem>();
            return root;
        }

        private static GameObject EarthModel()
        {
            var root = new GameObject("prefab_earth");
            Child(root.transform, "Sphere01", false).AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material() };
            return root;
        }
    }
}

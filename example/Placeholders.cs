/*
 * Fills a game component's empty public fields by reflection, much as a scene set-up would. Fill
 * starts FillFields at depth 0. FillFields hands each empty field to Make, and Make builds a
 * value; a component or serializable class it builds is filled again one level deeper. New
 * components go on a child of the owner, or on a prefab when the field name, the owner or the type
 * asks for one, and AddCompanions adds the components the table pairs with them. Zero durations,
 * volumes and distances also get working values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityStub;

/// <summary>
/// Plays the editor's part for the start: inspector fields left empty get what Unity gives them
/// (empty arrays, lists, strings and serializable classes), blank placeholder art, and a child
/// object holding the referenced component. A field named as a prefab gets a prefab.
/// </summary>
public static class Placeholders
{
    /// <summary>
    /// At this depth, Make returns null for objects, components and classes and gives scene-object
    /// arrays no elements, while strings, curves, clips and art are still made.
    /// </summary>
    private const int MaxDepth = 5;
    /// <summary>
    /// Element count for a new array or list of GameObjects or components; other element types
    /// start empty.
    /// </summary>
    private const int ArrayLength = 6;
    // A located sound's reach: past the widest gap between the point the camera looks at and the land.
    public const float SoundReach = 100f;

    public static T Fill<T>(T component) where T : Component
    {
        FillFields(component, component.gameObject, 0);
        return component;
    }

    private static void FillFields(object target, GameObject owner, int depth)
    {
        // Walks up from the runtime type and stops at the first base type outside the game's
        // assembly, so fields of MonoBehaviour and other Unity types are untouched; DeclaredOnly
        // keeps each field from being seen twice.
        for (Type type = target.GetType(); type != null && type.Assembly == typeof(GameController).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || field.IsDefined(typeof(HideInInspector), false))
                {
                    continue;
                }
                object value = field.GetValue(target);
                // Links between objects of one kind (a land's neighbours) are made at run time.
                if (field.FieldType.IsAssignableFrom(target.GetType()))
                {
                    continue;
                }
                // A destroyed Unity object compares equal to null, so it counts as empty too; if
                // Make gives null, the field keeps its value.
                if (value == null || (value is UnityEngine.Object unityObject && unityObject == null))
                {
                    object made = Make(field.FieldType, field.Name, owner, depth);
                    if (made != null)
                    {
                        field.SetValue(target, made);
                    }
                }
                else if (field.FieldType == typeof(float) && (float)value == 0f && field.Name.ToLower().Contains("duration"))
                {
                    // Any zero float whose lower-cased name holds "duration", such as
                    // fadeDuration, becomes 0.25.
                    field.SetValue(target, 0.25f);
                }
                else if (field.FieldType == typeof(float) && (float)value == 0f && (field.Name == "volume" || field.Name == "distance"))
                {
                    // Sounds play at full volume, and located ones are heard over the whole land.
                    field.SetValue(target, field.Name == "volume" ? 1f : SoundReach);
                }
                else if (value.GetType().IsClass && value.GetType().Assembly == typeof(GameController).Assembly && !(value is UnityEngine.Object) && depth < MaxDepth)
                {
                    // Existing game objects that are not Unity objects are filled in place one
                    // level deeper with the same owner, so anything they create hangs under it.
                    FillFields(value, owner, depth + 1);
                }
            }
        }
    }

    private static object Make(Type type, string name, GameObject owner, int depth)
    {
        if (type == typeof(string))
        {
            return "";
        }
        bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        if (type.IsArray || list)
        {
            // Arrays and lists of scene objects get a few; others start empty.
            Type element = list ? type.GetGenericArguments()[0] : type.GetElementType();
            // For example, an Image[] field below MaxDepth gets six elements, while an int[] or an
            // abstract element type gets none.
            bool objects = depth < MaxDepth && !element.IsAbstract && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element));
            Array array = Array.CreateInstance(element, objects ? ArrayLength : 0);
            for (int i = 0; i < array.Length; i++)
            {
                // Elements are named after the field plus their index, as slots0 to slots5, and
                // are made at the array's own depth.
                array.SetValue(Make(element, name + i, owner, depth), i);
            }
            // A list is built from the filled array through the List<T> constructor that takes a
            // collection.
            return list ? Activator.CreateInstance(type, array) : array;
        }
        if (type == typeof(AnimationCurve))
        {
            AnimationCurve curve = new AnimationCurve();
            curve.AddKey(0f, 0f);
            curve.AddKey(1f, 1f);
            return curve;
        }
        if (type == typeof(AudioClip))
        {
            return new AudioClip(name, 1f);
        }
        // These art types, like the cases above, come before the depth check and so are made at
        // any depth.
        if (type == typeof(Sprite) || type == typeof(Material) || type == typeof(Mesh) || type == typeof(Gradient))
        {
            return Activator.CreateInstance(type);
        }
        if (depth >= MaxDepth)
        {
            return null;
        }
        // Only these two names reuse or add the owner's own group; any other CanvasGroup field
        // falls through to a new child object.
        if (type == typeof(CanvasGroup) && (name == "canvasGroup" || name == "panel"))
        {
            // An object's own fading group sits on the object itself.
            return owner.GetComponent<CanvasGroup>() ?? owner.AddComponent<CanvasGroup>();
        }
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            if (type.IsAbstract)
            {
                return null;
            }
            // A prefab is made when the field name holds "prefab", when the owner carries a
            // PrefabController, or for any Building or Monster type; otherwise the new object is a
            // child of the owner.
            bool prefab = name.ToLower().Contains("prefab") || owner.GetComponent<PrefabController>() != null
                || typeof(Building).IsAssignableFrom(type) || typeof(Monster).IsAssignableFrom(type);
            GameObject made = prefab ? Engine.CreatePrefab(name, typeof(RectTransform)) : Child(owner, name);
            if (type == typeof(GameObject))
            {
                return made;
            }
            // A Transform field takes the new object's own transform instead of adding a
            // component.
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return made.transform;
            }
            Component component = made.AddComponent(type);
            AddCompanions(made, type);
            if (component is UnityEngine.UI.Selectable selectable)
            {
                selectable.image = made.AddComponent<UnityEngine.UI.Image>();
            }
            // The new component's fields use the new object as owner, so their own objects nest
            // under it, one depth further on.
            FillFields(component, made, depth + 1);
            return component;
        }
        if (type.IsClass && type.IsSerializable && type.Assembly == typeof(GameController).Assembly)
        {
            // A type with no parameterless constructor is created without running any constructor,
            // so its field initialisers do not run and every field starts at its default.
            object made = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            FillFields(made, owner, depth + 1);
            return made;
        }
        return null;
    }

    // The components that these objects find on themselves in the scene.
    private static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
    {
        { typeof(AlphaOverTime), new[] { typeof(Renderer) } },
        { typeof(ColorChanger), new[] { typeof(Renderer) } },
        { typeof(TowerRange), new[] { typeof(Renderer) } },
        { typeof(Despawner), new[] { typeof(Renderer), typeof(CanvasGroup), typeof(TMPro.TextMeshProUGUI) } },
        { typeof(CanvasGroupAlphaOverTime), new[] { typeof(CanvasGroup) } },
        { typeof(CircularPopulater), new[] { typeof(CanvasGroup) } },
        { typeof(Note), new[] { typeof(CanvasGroup) } },
        { typeof(CircularValueRepresentator), new[] { typeof(UnityEngine.UI.Image) } },
        { typeof(TowerShopEntry), new[] { typeof(UnityEngine.UI.Image) } },
        { typeof(TextRevealer), new[] { typeof(TMPro.TextMeshProUGUI) } },
        { typeof(PaperWithImageAndAnimation), new[] { typeof(Animator) } },
        { typeof(LineLinkDamager), new[] { typeof(LineRenderer) } },
        { typeof(MonsterDetector), new[] { typeof(SphereCollider) } },
        { typeof(TowerDetector), new[] { typeof(SphereCollider) } },
    };

    /// <summary>
    /// Adds the companions of every table key that the type is or derives from, so subclasses of
    /// listed types get them too.
    /// </summary>
    public static void AddCompanions(GameObject made, Type type)
    {
        foreach (KeyValuePair<Type, Type[]> entry in companions)
        {
            if (entry.Key.IsAssignableFrom(type))
            {
                foreach (Type companion in entry.Value)
                {
                    made.AddComponent(companion);
                }
            }
        }
    }

    /// <summary>
    /// A child object with a RectTransform, as the scene's UI objects have.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        // Passing false to SetParent keeps the child's local position, rotation and scale rather
        // than its world ones.
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}

// Stand-in for R2API, the mod library: skin creation, language strings and field reflection.
using System;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class LoadoutAPI
    {
        public struct SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken;
            public string UnlockableName;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
            public string Name;
        }

        /// <summary>
        /// Unlike R2API, which throws InvalidOperationException here when LoadoutAPI was not
        /// requested as a submodule, this stub checks nothing, and R2APISubmoduleDependency below
        /// keeps none of its arguments.
        /// </summary>
        public static SkinDef CreateNewSkinDef(SkinDefInfo skin)
        {
            return new SkinDef
            {
                name = skin.Name,
                baseSkins = skin.BaseSkins,
                icon = skin.Icon,
                nameToken = skin.NameToken,
                unlockableName = skin.UnlockableName,
                rootObject = skin.RootObject,
                rendererInfos = skin.RendererInfos,
                meshReplacements = skin.MeshReplacements,
                gameObjectActivations = skin.GameObjectActivations,
                projectileGhostReplacements = skin.ProjectileGhostReplacements,
                minionSkinReplacements = skin.MinionSkinReplacements
            };
        }
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value)
        {
            Language.strings[(null, key)] = value;
        }

        public static void Add(string key, string value, string language)
        {
            Language.strings[(language, key)] = value;
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel
    {
        NoNeedForSync
    }

    public enum VersionStrictness
    {
        EveryoneNeedSameModVersion
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }

    public static class Reflection
    {
        public static T GetFieldValue<T>(Type staticType, string fieldName)
        {
            var field = staticType.GetField(fieldName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)field.GetValue(null);
        }
    }
}

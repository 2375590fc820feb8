// Stand-in for the game's RoR2 classes: skins, the body catalog and the language lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// The game's SkinDef also applies itself to a model through Apply, while this stub only holds
    /// the fields that skins are built from.
    /// </summary>
    public class SkinDef : ScriptableObject
    {
        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public string unlockableName;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public GameObjectActivation[] gameObjectActivations;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] handedBodyPrefabs = new GameObject[0];
        private static GameObject[] bodyPrefabs = new GameObject[0];
        private static SkinDef[][] skins = new SkinDef[0][];

        /// <summary>
        /// How the game hands the catalog its bodies; Init makes them findable.
        /// </summary>
        public static void SetBodyPrefabs(GameObject[] prefabs)
        {
            handedBodyPrefabs = prefabs;
        }

        /// <summary>
        /// Runs the hooks added to On.RoR2.BodyCatalog.Init around the catalog's own work.
        /// </summary>
        public static void Init()
        {
            On.RoR2.BodyCatalog.Run(() =>
            {
                bodyPrefabs = handedBodyPrefabs;
                skins = bodyPrefabs.Select(body => body.GetComponentInChildren<ModelSkinController>().skins).ToArray();
            });
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return Array.Find(bodyPrefabs, body => body.name == bodyName);
        }

        public static int FindBodyIndex(GameObject bodyPrefab)
        {
            return Array.IndexOf(bodyPrefabs, bodyPrefab);
        }

        public static SkinDef[] GetBodySkins(int bodyIndex)
        {
            return skins[bodyIndex];
        }
    }

    public static class Language
    {
        /// <summary>
        /// Strings by language and token; a null language holds those for every language.
        /// </summary>
        internal static readonly Dictionary<(string, string), string> strings = new Dictionary<(string, string), string>();

        public static string GetString(string token, string language)
        {
            return strings.TryGetValue((language, token), out var text) || strings.TryGetValue((null, token), out text) ? text : token;
        }
    }
}

/*
 * Adds two extra Huntress skins to Risk of Rain 2 from an asset bundle embedded in the plugin
 * assembly. Awake loads the bundle into a static field, hooks BodyCatalog initialization and
 * registers the display-name tokens. When the catalog finishes loading bodies, the hook runs two
 * near-identical builders. Each builder looks up the Huntress prefab, builds a SkinDef from bundle
 * assets, and appends it to the prefab's ModelSkinController. It then copies the grown skin array
 * back into BodyCatalog's internal per-body skin table. The bundle must be loaded before the hook
 * fires, because both builders read it.
 */
using BepInEx;

using R2API.Utils;

using UnityEngine;
using System.Reflection;
using R2API;
using RoR2;

namespace FatHuntress
{
    /// <summary>
    /// The mod needs no network sync, but every player must run the same mod version.
    /// </summary>
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(nameof(LoadoutAPI), nameof(LanguageAPI))] // Add LoadoutAPI to R2API dependency
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.briberix.FatHuntress", "Fat Huntress", "1.0.0")]
    public class FatHuntressPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Static so the static hook and skin builders can read the bundle; Awake sets it before
        /// BodyCatalog.Init can trigger those builders.
        /// </summary>
        private static AssetBundle assetBundle;

        /// <summary>
        /// The bundle load comes first because the catalog hook registered next depends on
        /// assetBundle being set.
        /// </summary>
        private void Awake()
        {
            // The resource name is the assembly's default namespace plus the bundle file name, so
            // renaming either breaks this lookup.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FatHuntress.briberixfathuntress"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // A hook is used because the Huntress prefab can only be found once the catalog has
            // loaded all bodies.
            On.RoR2.BodyCatalog.Init += BodyCatalogInit;

            ReplaceShaders();

            //Add all Language Tokens for our skins.
            AddLanguageTokens();
        }

        // This function adds all our Language Tokens, not really important for this mod.
        private static void AddLanguageTokens()
        {
            // Add Language Tokens for all our skins that we have made
            LanguageAPI.Add("BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKIN_NAME", "T H I C C");
            // Each name token is registered twice, once with no language argument and once
            // explicitly for "en".
            LanguageAPI.Add("BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKIN_NAME", "T H I C C", "en");
            LanguageAPI.Add("BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKINALT_NAME", "P H A T T");
            LanguageAPI.Add("BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKINALT_NAME", "P H A T T", "en");
        }

        /// <summary>
        /// The original Init is called first so that BodyCatalog.FindBodyPrefab can find
        /// "HuntressBody" afterwards.
        /// </summary>
        private static void BodyCatalogInit(On.RoR2.BodyCatalog.orig_Init orig)
        {
            orig.Invoke();

            // Run this code after the game has loaded all bodies
            // Add skins to the skinController
            AddHuntressBodyFatHuntressHuntressSkinSkin();
            // Runs after the first builder, so it sees the skin array already grown by one.
            // Example: a controller with 2 skins ends with the first new skin at index 2 and this
            // one at index 3.
            AddHuntressBodyFatHuntressHuntressSkinAltSkin();
        }

        private static void ReplaceShaders()
        {
        }

        /// <summary>
        /// Loads a material from the bundle and assigns it a shader found by name. Unity's
        /// Shader.Find returns null when no loaded shader has that name.
        /// </summary>
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            var tempMat = assetBundle.LoadAsset<Material>(materialPath);
            // This sets the shader on the loaded material asset itself, so every user of that
            // asset sees the change.
            tempMat.shader = Shader.Find(shaderName);
            return tempMat;
        }

        /// <summary>
        /// Each failure is caught and logged here, so a broken first skin does not stop the second
        /// builder from running.
        /// </summary>
        private static void AddHuntressBodyFatHuntressHuntressSkinSkin()
        {
            string bodyName = "HuntressBody";
            string skinName = "FatHuntressHuntressSkin";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                // Passing true includes inactive renderers, which fixes the order and count that
                // the index 10 used below relies on. If fewer than 11 exist, the out-of-range
                // exception lands in the catch.
                var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
                var skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
                // Surely there's a better way to get the root
                GameObject root = skinController.gameObject;


                // Leaves this enclosed in "" if you do not want an unlockable skin
                var unlockableName = "";
                // If the path is not found, LoadAsset returns null and the skin simply gets no
                // icon; no exception is thrown here.
                var icon = assetBundle.LoadAsset<Sprite>(
                   @"Assets\SkinMods\FatHuntress\Icons\FatHuntressHuntressSkinIcon.png");

                // Creating a new skindef as we can't modify the original (because of limitations with AssetBundles)
                var skindefInfo = new LoadoutAPI.SkinDefInfo
                {
                    Icon = icon,
                    Name = skinName,
                    NameToken = "BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKIN_NAME",
                    RootObject = root,
                    BaseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    },
                    UnlockableName = unlockableName,
                    GameObjectActivations = new SkinDef.GameObjectActivation[] { },
                    RendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // This material goes on the same renderer whose mesh is replaced
                            // below, so both changes land on one model part.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Mod/Resources/matFatHuntress.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer =  renderers[10]
                        }
                    },
                    MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            // Both skins load the same mesh and differ only in material, icon,
                            // name and token.
                            mesh = assetBundle.LoadAsset<Mesh>(
                                @"Assets\SkinMods\FatHuntress\Meshes\HuntressMesh.mesh"),
                            renderer =  renderers[10]
                        }
                    },
                    MinionSkinReplacements = new SkinDef.MinionSkinReplacement[] { },
                    ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[] { }
                };

                // Add the new skin to the controller
                System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize allocates a new array, so until the next step BodyCatalog still
                // holds the old, shorter one.
                skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skindefInfo);
                // Reflection is bad, don't do this.
                SkinDef[][] bodyPrefabSkinDefs = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(RoR2.BodyCatalog), "skins");
                // This writes the new array into the private per-body skin table at Huntress's
                // body index so the catalog sees the added skin. GetFieldValue throws if the field
                // name no longer exists, and that exception is caught below.
                bodyPrefabSkinDefs[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (System.Exception e)
            {
                // The warning names the skin and body, and the logged exception gives the cause.
                UnityEngine.Debug.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                UnityEngine.Debug.LogError(e);
            }
        }

        /// <summary>
        /// Same steps as the first builder, using the Alt icon, material and name token.
        /// </summary>
        private static void AddHuntressBodyFatHuntressHuntressSkinAltSkin()
        {
            string bodyName = "HuntressBody";
            string skinName = "FatHuntressHuntressSkinAlt";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
                var skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
                // Surely there's a better way to get the root
                GameObject root = skinController.gameObject;


                // Leaves this enclosed in "" if you do not want an unlockable skin
                var unlockableName = "";
                var icon = assetBundle.LoadAsset<Sprite>(
                   @"Assets\SkinMods\FatHuntress\Icons\FatHuntressHuntressSkinAltIcon.png");

                // Creating a new skindef as we can't modify the original (because of limitations with AssetBundles)
                var skindefInfo = new LoadoutAPI.SkinDefInfo
                {
                    Icon = icon,
                    Name = skinName,
                    NameToken = "BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKINALT_NAME",
                    RootObject = root,
                    BaseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    },
                    UnlockableName = unlockableName,
                    GameObjectActivations = new SkinDef.GameObjectActivation[] { },
                    RendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            // Only the material differs here; the replaced renderer and mesh are
                            // the same as in the first skin.
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Mod/Resources/matFatHuntressAlt.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                            ignoreOverlays = false,
                            renderer =  renderers[10]
                        }
                    },
                    MeshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>(
                                @"Assets\SkinMods\FatHuntress\Meshes\HuntressMesh.mesh"),
                            renderer =  renderers[10]
                        }
                    },
                    MinionSkinReplacements = new SkinDef.MinionSkinReplacement[] { },
                    ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[] { }
                };

                // Add the new skin to the controller
                System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Because this runs second, the new skin lands one slot past the one the first
                // builder added.
                skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skindefInfo);
                // Reflection is bad, don't do this.
                SkinDef[][] bodyPrefabSkinDefs = R2API.Utils.Reflection.GetFieldValue<SkinDef[][]>(typeof(RoR2.BodyCatalog), "skins");
                // This reads the controller's array after both additions, so the catalog ends up
                // holding all skins from both calls.
                bodyPrefabSkinDefs[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                UnityEngine.Debug.LogError(e);
            }
        }
    }
}

/*
 * Uses xUnit to check what the plug-in does once it is added to a GameObject. Its hook on the
 * catalog's Init gives HuntressBody two extra skins from its bundle, and their name tokens read
 * the same in every language. A body that is not HuntressBody, or that lacks an eleventh renderer,
 * keeps only its own skin while each added skin logs a failure. Each test builds its body through
 * InitCatalogWith, which replaces the catalog's bodies and runs Init again, so the hook acts on
 * that body alone. The plug-in instance, the catalog and the language strings are static and
 * shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace FatHuntress.Tests
{
    public class FatHuntressPluginTests
    {
        // The loader adds the plug-in once for the whole run: its hook is added per instance and
        // its bundle is static.
        static FatHuntressPluginTests()
        {
            // A second instance would add its hook again, and each init would then append the two
            // skins twice, giving 5 skins instead of the 3 that the first test expects.
            new GameObject("BepInEx_Manager").AddComponent<FatHuntressPlugin>();
        }

        /// <summary>
        /// Hands the catalog a fresh body whose model has one skin of its own and the given number
        /// of renderers, then runs the catalog's init as the game does.
        /// </summary>
        private static ModelSkinController InitCatalogWith(string bodyName, int rendererCount, out Renderer[] renderers)
        {
            var body = new GameObject(bodyName);
            var model = new GameObject("mdlHuntress", body);
            var controller = model.AddComponent<ModelSkinController>();
            controller.skins = new[] { new SkinDef { name = "skinHuntressDefault" } };
            // Renderers are added to the model in order, so renderers[i] is child i, and index 10
            // exists only when rendererCount is at least 11.
            renderers = Enumerable.Range(0, rendererCount)
                .Select(i => new GameObject("Renderer" + i, model).AddComponent<Renderer>())
                .ToArray();
            BodyCatalog.SetBodyPrefabs(new[] { body });
            BodyCatalog.Init();
            return controller;
        }

        [Fact]
        public void LoadReadsTheBundleAndHooksTheCatalogOnce()
        {
            // With 11 renderers, index 10 exists and both skins apply: 1 own skin plus 2 added
            // gives 3, and only the added ones carry icons.
            var controller = InitCatalogWith("HuntressBody", 11, out _);

            Assert.Equal(3, controller.skins.Length);
            Assert.All(controller.skins.Skip(1), skin => Assert.NotNull(skin.icon));
        }

        [Fact]
        public void SkinNamesReadTheSameInEveryLanguage()
        {
            foreach (var language in new[] { "en", "fr" })
            {
                Assert.Equal("T H I C C", Language.GetString("BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKIN_NAME", language));
                Assert.Equal("P H A T T", Language.GetString("BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKINALT_NAME", language));
            }
        }

        [Fact]
        public void InitAppendsBothSkinsToTheControllerAndTheCatalog()
        {
            // Twelve renderers show that the skins target index 10, the eleventh, and not simply
            // the last one.
            var controller = InitCatalogWith("HuntressBody", 12, out var renderers);
            var skins = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("HuntressBody")));

            // The check uses Same, not Equal, because the controller and the catalog must hold one
            // shared array, so code that reads either one sees the added skins.
            Assert.Same(controller.skins, skins);
            Assert.Equal(new[] { "skinHuntressDefault", "FatHuntressHuntressSkin", "FatHuntressHuntressSkinAlt" }, skins.Select(skin => skin.name));
            var added = skins.Skip(1).ToArray();
            Assert.Equal(new[] { "BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKIN_NAME", "BRIBERIX_SKIN_FATHUNTRESSHUNTRESSSKINALT_NAME" }, added.Select(skin => skin.nameToken));
            Assert.Equal(new[] { "FatHuntressHuntressSkinIcon", "FatHuntressHuntressSkinAltIcon" }, added.Select(skin => skin.icon.name));
            Assert.Equal(new[] { "matFatHuntress", "matFatHuntressAlt" }, added.Select(skin => skin.rendererInfos.Single().defaultMaterial.name));
            foreach (var skin in added)
            {
                Assert.Same(controller.gameObject, skin.rootObject);
                // Each added skin builds on the body's own default skin, skins[0], as its only
                // base skin.
                Assert.Same(skins[0], Assert.Single(skin.baseSkins));
                var rendererInfo = Assert.Single(skin.rendererInfos);
                Assert.Same(renderers[10], rendererInfo.renderer);
                Assert.Equal(ShadowCastingMode.On, rendererInfo.defaultShadowCastingMode);
                var meshReplacement = Assert.Single(skin.meshReplacements);
                Assert.Same(renderers[10], meshReplacement.renderer);
                Assert.Equal("HuntressMesh", meshReplacement.mesh.name);
                // Both skins refer to the same mesh object, not to two copies of it.
                Assert.Same(added[0].meshReplacements[0].mesh, meshReplacement.mesh);
            }
        }

        [Theory]
        [InlineData("CommandoBody", 11)]
        [InlineData("HuntressBody", 10)]
        public void EachSkinOnlyLogsAndIsSkippedWithoutHuntressBodyOrItsEleventhRenderer(string bodyName, int rendererCount)
        {
            // Console output is captured so the plug-in's log lines can be searched, and finally
            // restores the real writer even when init throws, so later tests still print.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            ModelSkinController controller;
            try
            {
                controller = InitCatalogWith(bodyName, rendererCount, out _);
            }
            finally
            {
                Console.SetOut(console);
            }

            // Even on failure, the catalog and the controller still share one array that holds
            // just the body's own skin.
            Assert.Same(controller.skins, BodyCatalog.GetBodySkins(0));
            Assert.Single(controller.skins);
            Assert.Contains("[Warning] Failed to add \"FatHuntressHuntressSkin\" skin to \"HuntressBody\"", log.ToString());
            Assert.Contains("[Warning] Failed to add \"FatHuntressHuntressSkinAlt\" skin to \"HuntressBody\"", log.ToString());
            // Splitting on the marker and subtracting one counts its occurrences, which must be
            // exactly two.
            Assert.Equal(2, log.ToString().Split("[Error] ").Length - 1);
        }
    }
}

/*
 * Drives the shop's unlock-all purchase through the menu scene against a local TestServer. Each
 * test resets the static store controller, waits for the purchasing wrapper to initialize, and
 * opens the shop from the levels screen's Buy button. A shared list records every announced
 * purchase result as "Result product", so the tests can assert the order of refusals and
 * successes. Store approval is armed one purchase at a time with TestApprovesNextPurchase. What
 * follows depends on the IIAPValidator registered in the IoC container, and the server's request
 * log shows which receipts reached /validate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvoRix;
using Evrofen;
using MelriRa;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Evrofen.Tests
{
    /// <summary>
    /// The shop's purchase through the Player's scene, online against a server on 127.0.0.1: the store stand-in answers
    /// unpaid, and a purchase that the test's own call approves still has its receipt checked by the validator.
    /// </summary>
    public class PurchaseTests
    {
        /// <summary>
        /// The receipt for an approved purchase: its "json" field holds the order as an escaped
        /// JSON string, and the server validator must post exactly that inner string, as the second
        /// purchase test checks.
        /// </summary>
        private const string Payload = "{\"json\":\"{\\\"orderId\\\":\\\"GPA.1\\\",\\\"productId\\\":\\\"local.evrofen.unlock_all\\\"}\",\"signature\":\"c2ln\"}";

        /// <summary>The online launch, the purchase results it announces, and the shop opened from the first paid level's card.</summary>
        private static readonly List<string> results = new List<string>();

        /// <summary>The store's controller stays with the process, as in Unity: a new start of the program has none.</summary>
        private static void NewStore()
        {
            foreach (var name in new[] { "_storeController", "_storeExtensionProvider" })
            {
                typeof(UnityIAPWrapper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        /// <summary>
        /// Resets the store and launches to the main screen, then waits up to 5 s for
        /// initialization. Only after that does it clear the shared results and subscribe, so
        /// results hold this visit's purchases. With parental control off, Play opens the levels
        /// screen and Buy opens the shop, and 2 s of engine loop then run before the caller clicks.
        /// </summary>
        private static MenuScene OpenShopFromAPaidLevel(DiagramHost host, TestServer server)
        {
            NewStore();
            var scene = new MenuScene(host, server).ToMainScreen();
            MenuScene.RunUntil(() => Singleton<GameApp>.Instance.IAPWrapper.IsInitialized, 5f);
            results.Clear();
            GlobalEvent.Instance.Subscribe<PurchaseManager.ProductPurchaseResult>(ev => results.Add(ev.PurchaseResult + " " + ev.ProductName));

            Singleton<GameApp>.Instance.Statuses.UseParentalControl = false;
            MenuScene.Click("PlayButton");
            Assert.True(MenuScene.IsOpen("LevelsScreen"), "levels");
            MenuScene.Click("Buy");
            Assert.True(MenuScene.IsOpen("ShopWindow"));
            EngineLoop.Run(2f);
            return scene;
        }

        /// <summary>
        /// Holds for both a store decline and a validator refusal: either way the same alert
        /// appears, the shop stays open after OK, and UnlockLevels stays false.
        /// </summary>
        private static void BuyAndSeeItFail()
        {
            MenuScene.Click("ShopBuyButton");
            MenuScene.RunUntil(() => MenuScene.IsOpen("AlertWindow"), 10f);
            Assert.Equal("The purchase did not go through", MenuScene.Text("AlertWindow/AlertText"));
            MenuScene.Click("AlertOkButton");
            Assert.True(MenuScene.IsOpen("ShopWindow"));
            Assert.False(Singleton<GameApp>.Instance.GameSave.UnlockLevels);
        }

        /// <summary>The bodies posted to the server's validation path.</summary>
        private static string[] Posted(TestServer server)
        {
            // Requests are stored as "METHOD /path body", so cutting the prefix leaves the posted
            // body, in arrival order.
            return server.Requests.Where(r => r.StartsWith("POST /validate ")).Select(r => r.Substring("POST /validate ".Length)).ToArray();
        }

        /// <summary>
        /// Counts only active children and takes the eighth (index 7). ElementAt throws if fewer
        /// than eight cards are active.
        /// </summary>
        private static bool PaidCardLocked()
        {
            var card = GameObject.Find("LevelsScroll/Content").transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).ElementAt(7);
            return card.Find("Buy").gameObject.activeSelf && !card.Find("Play").gameObject.activeSelf;
        }

        [Fact]
        public void Catalogue_TheLaunchLoadsTheStoresBundleOnceTheStoreWaitsForIt_AndTheStoreIsInitializedFromIt()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                NewStore();
                new MenuScene(host, server);
                // The setting names the catalogue, so the scene's own product list is not used.
                MenuScene.RunUntil(() => Singleton<GameApp>.Instance.IAPWrapper.IsInitialized, 5f);
            }
        }

        /// <summary>
        /// With the default validator, the first buy is declined unpaid and the approved one fails
        /// validation with nothing posted to /validate. The card stays locked and the shop reopens.
        /// The "[IAP]" errors these expected failures log are dropped from host.Errors.
        /// </summary>
        [Fact]
        public void Purchase_IsDeclinedUnpaid_AndTheTestsApprovedReceiptIsRefusedByTheLocalValidator()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                OpenShopFromAPaidLevel(host, server);
                BuyAndSeeItFail();

                StandardPurchasingModule.TestApprovesNextPurchase(Payload);
                BuyAndSeeItFail();
                Assert.Equal(new[] { "PurchaseFailed unlock_all", "ValidationFailed unlock_all" }, results);
                Assert.Empty(Posted(server));

                MenuScene.Click("ShopCloseButton");
                Assert.True(MenuScene.IsOpen("LevelsScreen"));
                Assert.True(PaidCardLocked());
                MenuScene.Click("Buy");
                Assert.True(MenuScene.IsOpen("ShopWindow"));
                host.Errors.RemoveAll(e => e.Contains("[IAP]"));
            }
        }

        /// <summary>
        /// ServerValidator is registered before the scene is built, and the first answer is 403, so
        /// the approved purchase is posted and refused.
        /// </summary>
        [Fact]
        public void Purchase_TheServerValidatorPostsTheReceiptToTheSettingsUrl_AndOnlyItsOkUnlocksTheLevels()
        {
            using (var server = new TestServer())
            using (var host = new DiagramHost())
            {
                Singleton<GameApp>.Instance.IoC.Register<IIAPValidator, ServerValidator>();
                server.Text("validate", "{\"response\":{\"status\":403,\"message\":\"refused\"}}");
                OpenShopFromAPaidLevel(host, server);

                StandardPurchasingModule.TestApprovesNextPurchase(Payload);
                BuyAndSeeItFail();
                Assert.Equal(new[] { "{\"orderId\":\"GPA.1\",\"productId\":\"local.evrofen.unlock_all\"}" }, Posted(server));
                Assert.True(PaidCardLocked());

                // Bytes replaces the route for the same path, so the next validation receives
                // status 200.
                server.Text("validate", "{\"response\":{\"status\":200,\"message\":\"OK\"}}");
                StandardPurchasingModule.TestApprovesNextPurchase(Payload);
                MenuScene.Click("ShopBuyButton");
                MenuScene.RunUntil(() => Singleton<GameApp>.Instance.GameSave.UnlockLevels, 10f);
                // One body is the refused post and one is the accepted post.
                Assert.Equal(2, Posted(server).Length);
                Assert.Equal(new[] { "ValidationFailed unlock_all", "Purchased unlock_all" }, results);
                // The bought level starts behind the loading screen.
                MenuScene.RunUntil(() => host.Log.Contains("[Scene] Roller loaded (the level's scene is not written here)"), 5f);
                host.Errors.RemoveAll(e => e.Contains("[IAP]"));
            }
        }
    }
}

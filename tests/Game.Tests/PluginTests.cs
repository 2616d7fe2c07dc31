// Tests of the plug-in stand-ins that jobs rest on: iTween really moves and counts over its time and
// calls back by message; the billing stand-in declines every purchase unless a test pays the next
// one, whose Google Play receipt is then known to the game server as paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Receives iTween's callbacks by message name: Done stores the oncomplete parameter, Fade
    /// records each onupdate value in order, Faded only sets its flag.
    /// </summary>
    public class Tweened : MonoBehaviour
    {
        public object completed;
        public List<float> values = new List<float>();
        public bool faded;

        void Done(object argument) { completed = argument; }
        void Fade(float value) { values.Add(value); }
        void Faded() { faded = true; }
    }

    /// <summary>
    /// Keeps the controller handed over on initialization, each failure reason in order and the
    /// last processed product; returning Complete finishes a processed purchase at once.
    /// </summary>
    public class Shop : IStoreListener
    {
        public IStoreController controller;
        public List<PurchaseFailureReason> failures = new List<PurchaseFailureReason>();
        public Product processed;

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions) { this.controller = controller; }
        public void OnInitializeFailed(InitializationFailureReason error) { }
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) { processed = e.purchasedProduct; return PurchaseProcessingResult.Complete; }
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) { failures.Add(failureReason); }
    }

    [Collection("Game")]
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name gives each test instance its own data folder.
        /// </summary>
        readonly string _dataPath = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own data path
        /// and a reset engine loop.
        /// </summary>
        public PluginTests()
        {
            Application.persistentDataPath = _dataPath;
            EngineLoop.Reset();
        }

        /// <summary>
        /// Resets the loop again, then deletes the folder and everything written into it.
        /// </summary>
        public void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(_dataPath))
            {
                Directory.Delete(_dataPath, true);
            }
        }

        [Fact]
        public void TweensRunOverTheirTimeAndCallBackByMessage()
        {
            GameObject mover = new GameObject("Mover");
            Tweened target = new GameObject("Target").AddComponent<Tweened>();
            Tweened fader = new GameObject("Fader").AddComponent<Tweened>();
            // A linear move from the origin to (10, 0, 0) over 0.4 seconds, whose completion sends
            // Done with "arrived" to the target object.
            iTween.MoveTo(mover, iTween.Hash("position", new Vector3(10f, 0f, 0f), "time", 0.4f, "easetype", iTween.EaseType.linear,
                "oncomplete", "Done", "oncompletetarget", target.gameObject, "oncompleteparams", "arrived"));
            // Without a target the onupdate and oncomplete messages go to the tweened object
            // itself, here the fader.
            iTween.ValueTo(fader.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.4f, "onupdate", "Fade", "oncomplete", "Faded"));

            // Halfway through a linear tween x lies strictly between its ends, and neither tween
            // has completed.
            EngineLoop.RunFor(0.2f);
            Assert.InRange(mover.transform.position.x, 0.1f, 9.9f);
            Assert.Null(target.completed);
            Assert.False(fader.faded);

            // 0.6 seconds in all passes the end: the position is exact, both callbacks fired and
            // the finished tween removed its component.
            EngineLoop.RunFor(0.4f);
            Assert.Equal(new Vector3(10f, 0f, 0f), mover.transform.position);
            Assert.Equal("arrived", target.completed);
            Assert.True(fader.faded);
            Assert.Equal(1f, fader.values[fader.values.Count - 1]);
            // More than two values shows updates between the start and the end.
            Assert.True(fader.values.Count > 2);
            Assert.Empty(mover.GetComponents<iTween>());
        }

        [Fact]
        public void PurchasesAreDeclinedUnlessATestPaysTheNextOne()
        {
            Shop shop = new Shop();
            UnityPurchasing.Initialize(shop, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct("gems100", ProductType.Consumable));
            // Initialization reports back on a later frame, so one frame runs before the
            // controller is read.
            EngineLoop.RunFrame();
            Product product = shop.controller.products.WithID("gems100");

            shop.controller.InitiatePurchase(product);
            EngineLoop.RunFrame();
            // With no payment arranged the purchase fails as declined and nothing is processed.
            Assert.Equal(new[] { PurchaseFailureReason.PaymentDeclined }, shop.failures);
            Assert.Null(shop.processed);

            StandInBilling.PayNextPurchase();
            shop.controller.InitiatePurchase(product);
            EngineLoop.RunFrame();
            Assert.Same(product, shop.processed);
            // The receipt nests JSON in strings: its Payload holds JSON whose json field holds the
            // purchase with productId and orderId.
            JsonElement receipt = JsonDocument.Parse(product.receipt).RootElement;
            JsonElement payload = JsonDocument.Parse(receipt.GetProperty("Payload").GetString()).RootElement;
            JsonElement purchase = JsonDocument.Parse(payload.GetProperty("json").GetString()).RootElement;
            Assert.Equal("gems100", purchase.GetProperty("productId").GetString());
            // The paid order is recorded for the game server by its order ID.
            Assert.True(Server.PaidReceipts.Contains(purchase.GetProperty("orderId").GetString()));

            shop.controller.InitiatePurchase(product);
            EngineLoop.RunFrame();
            // PayNextPurchase covered only one purchase, so the next one is declined again.
            Assert.Equal(2, shop.failures.Count);
        }
    }
}

/*
 * Init registers each product's ID and type and starts UnityPurchasing with this object as the
 * listener. The store then answers through OnInitialized, which keeps the controller, or through
 * OnInitializeFailed, which only logs. Until the controller is set, GetProductWithID returns null
 * and BuyProduct fails at once. Purchase results reach listeners through ProcessPurchase and
 * OnPurchaseFailed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace LandeLor
{
    /// <summary>
    /// Connects the IAPProduct assets to the store. Results of BuyProduct come back through
    /// onPurchaseCompleted and onPurchaseFailed; without a store every purchase fails.
    /// </summary>
    [CreateAssetMenu(menuName = "LandeLor/Managers/UnityIAPManager")]
    public class UnityIAPManager : Manager<UnityIAPManager>, IStoreListener
    {
        public IAPProduct[] products;

        public ProductUnityEvent onPurchaseCompleted = new ProductUnityEvent();
        public ProductUnityEvent onPurchaseFailed = new ProductUnityEvent();

        /// <summary>
        /// This stays null until the store calls OnInitialized, and it also stays null after a
        /// failed initialization.
        /// </summary>
        IStoreController controller;

        static UnityIAPManager GetInstance()
        {
            return Resources.FindObjectsOfTypeAll<UnityIAPManager>().FirstOrDefault() ?? Resources.Load("UnityIAPManager") as UnityIAPManager;
        }

        protected override void Init()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < products.Length; i++)
            {
                builder.AddProduct(products[i].ID, products[i].TYPE);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public Product GetProductWithID(string id)
        {
            return controller != null ? controller.products.WithID(id) : null;
        }

        public bool AreProductsEqual(Product a, Product b)
        {
            // The products are equal when they are the same reference (two nulls included) or when
            // their definition ids match.
            return a == b || (a != null && b != null && a.definition.id == b.definition.id);
        }

        public void BuyProduct(Product product)
        {
            if (controller == null || product == null)
            {
                Log("purchase failed: the store is not initialized or the product is unknown");
                // Listeners may receive a null product here.
                onPurchaseFailed.Invoke(product);
                return;
            }
            controller.InitiatePurchase(product);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Log("store initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            onPurchaseCompleted.Invoke(e.purchasedProduct);
            // Listeners run inside this call, and returning Complete tells the store the
            // transaction is fully handled.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Log("purchase failed: " + reason);
            onPurchaseFailed.Invoke(product);
        }
    }
}

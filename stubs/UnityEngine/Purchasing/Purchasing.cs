// Stand-in of Unity IAP 1.x: answers unpaid. Products register, every purchase fails with PurchasingUnavailable, no product has a receipt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable = 0,
		NonConsumable = 1,
		Subscription = 2
	}

	public enum PurchaseProcessingResult
	{
		Complete = 0,
		Pending = 1
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable = 0,
		ExistingPurchasePending = 1,
		ProductUnavailable = 2,
		SignatureInvalid = 3,
		UserCancelled = 4,
		PaymentDeclined = 5,
		DuplicateTransaction = 6,
		Unknown = 7
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable = 0,
		NoProductsAvailable = 1,
		AppNotKnown = 2
	}

	public interface IPurchasingModule
	{
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return s_Instance;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get { return ""; } }
		public string localizedTitle { get { return ""; } }
		public string localizedDescription { get { return ""; } }
		public string isoCurrencyCode { get { return ""; } }
		public decimal localizedPrice { get { return 0m; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata();
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get { return false; } }
		public string receipt { get { return null; } }
		public string transactionID { get { return null; } }

		public override string ToString()
		{
			return definition.id;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> m_Products;

		internal ProductCollection(List<Product> products)
		{
			m_Products = products;
		}

		public Product[] all { get { return m_Products.ToArray(); } }

		public Product WithID(string id)
		{
			return m_Products.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// The store answers at once: the registered products, none of them bought.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.products)
			{
				products.Add(new Product(d));
			}
			listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
		}

		class ExtensionProvider : IExtensionProvider
		{
		}

		// No purchase can be made here.
		class StoreController : IStoreController
		{
			readonly IStoreListener m_Listener;

			public StoreController(IStoreListener listener, ProductCollection products)
			{
				m_Listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product)
			{
				if (product == null)
				{
					Debug.LogError("Trying to purchase null Product");
					return;
				}
				m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
			}
		}
	}
}

/*
 * Pairs a product type with an optional version, and V returns a new versioned copy without
 * changing the original. The nested GwProduct backs the static GW instance.
 */
using System;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.Base.Feature.DataProvider.Products
{
	public class Product
	{
		public static GwProduct GW { get; } = new GwProduct();
		public static Product TortaVel { get; } = new Product(XrmProduct.TortaVel);


		public XrmProduct Type { get; }
		public Version Version { get; }

		public Product(XrmProduct type, Version version = null)
		{
			Type = type;
			Version = version;
		}

		public Product V(int major, int minor = 0, int build = 0, int revision = 0)
		{
			var version = new Version(major,minor,build,revision);
			return new Product(Type, version);
		}

		public class GwProduct : Product
		{
			internal GwProduct() : base(XrmProduct.Gw){}

			/// <summary>
			/// Each getter calls V, so every read returns a new instance; X9, for example, yields
			/// Gw with version 19.0.0.0.
			/// </summary>
			public Product X9
			{
				get { return V(19); }
			}

			public Product X10
			{
				get { return V(20); }
			}
			public Product X11
			{
				get { return V(21); }
			}
			public Product X12
			{
				get { return V(22); }
			}
			public Product X13
			{
				get { return V(23); }
			}
			public Product X14
			{
				get { return V(24); }
			}
		}
	}

	
}

/*
 * Maps a SQLite shop database for LINQ to SQL. Categories own products through Product.CategoryId,
 * a locked category refuses writes through IDynamicEntitySecurity, and Product's field settings
 * come from its buddy class ProductMetadata.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.Web.Hosting;
using Microsoft.Web.DynamicData.Metadata;
using Mono.Data.Sqlite;

namespace DynamicDataSite.Models
{
	/// <summary>The shop's database: SQLite in App_Data, made from App_Data/schema.sql when missing.</summary>
	public class ShopDataContext : DataContext
	{
		/// <summary>
		/// Resolves ~/App_Data through the hosting environment, so this constructor serves only
		/// inside the site; the other constructor takes any folder.
		/// </summary>
		public ShopDataContext() : this(HostingEnvironment.MapPath("~/App_Data"))
		{
		}

		public ShopDataContext(string dataFolder) : base(Open(dataFolder))
		{
		}

		public Table<Category> Categories { get { return GetTable<Category>(); } }
		public Table<Product> Products { get { return GetTable<Product>(); } }

		private static SqliteConnection Open(string dataFolder)
		{
			string file = Path.Combine(dataFolder, "shop.sqlite");
			// The file is checked before the connection is opened, because opening a SQLite
			// connection creates the file and the schema step would then be skipped.
			bool missing = !File.Exists(file);
			SqliteConnection connection = new SqliteConnection("Data Source=" + file);
			if (missing)
			{
				connection.Open();
				// All of schema.sql runs as one command. If it throws, the file that Open created
				// remains, and later starts skip the schema.
				using (SqliteCommand command = new SqliteCommand(File.ReadAllText(Path.Combine(dataFolder, "schema.sql")), connection))
					command.ExecuteNonQuery();
			}
			return connection;
		}
	}

	[Table]
	public class Category : System.Web.DynamicData.IDynamicEntitySecurity
	{
		private readonly EntitySet<Product> products = new EntitySet<Product>();

		[Column(IsPrimaryKey = true, CanBeNull = false)]
		public int Id { get; set; }

		[Column(CanBeNull = false)]
		public string Name { get; set; }

		/// <summary>A locked category can no longer be changed or deleted.</summary>
		[Column(CanBeNull = false)]
		public bool Locked { get; set; }

		[Association(Name = "Category_Product", Storage = "products", OtherKey = "CategoryId")]
		public EntitySet<Product> Products
		{
			get { return products; }
			// Assign replaces the entries of the one set that LINQ to SQL tracks, instead of
			// swapping in another instance.
			set { products.Assign(value); }
		}

		public bool AllowRead { get { return true; } }
		public bool AllowWrite { get { return !Locked; } }
	}

	[Table]
	[MetadataClass(typeof(ProductMetadata))]
	public class Product
	{
		private EntityRef<Category> category;

		[Column(IsPrimaryKey = true, CanBeNull = false)]
		public int Id { get; set; }

		[Column]
		public string Name { get; set; }

		[Column(DbType = "NVarChar(MAX)")]
		public string Description { get; set; }

		[Column(CanBeNull = false)]
		public decimal Price { get; set; }

		[Column(CanBeNull = false)]
		public int CategoryId { get; set; }

		[Association(Name = "Category_Product", Storage = "category", ThisKey = "CategoryId", IsForeignKey = true)]
		public Category Category
		{
			get { return category.Entity; }
			set
			{
				category.Entity = value;
				// Keeps the key column in step with the reference; a null category gives a key of
				// 0.
				CategoryId = value == null ? 0 : value.Id;
			}
		}
	}

	/// <summary>Product's buddy class: the settings of its fields.</summary>
	public class ProductMetadata
	{
		[Required(ErrorMessage = "A product needs a name")]
		public string Name { get; set; }

		[Range(1, 10000)]
		public decimal Price { get; set; }
	}
}

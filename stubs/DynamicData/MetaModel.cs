// Stand-in for the early Dynamic Data runtime (no registry serves it): the database, its metatables and
// their members, built from a registered DataContext's LINQ to SQL mapping, with each member's facets
// taken from the type-level metadata attributes that TypeDescriptor returns for its entity type.
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using System.Web.Hosting;

namespace System.Web.DynamicData
{
	public interface IDynamicEntitySecurity
	{
		bool AllowRead { get; }
		bool AllowWrite { get; }
	}

	public enum DynamicTemplateMode
	{
		ReadOnly,
		Edit,
		Insert
	}

	public class DynamicDatabase
	{
		private readonly Dictionary<Type, DynamicMetaTable> tables = new Dictionary<Type, DynamicMetaTable>();
		private Type dataContextType;

		public static DynamicDatabase TheDatabase { get; } = new DynamicDatabase();

		/// <summary>Registers the site's DataContext: one metatable for each of its Table&lt;T&gt; properties.</summary>
		public static void RegisterDataContext(Type dataContextType)
		{
			TheDatabase.dataContextType = dataContextType;
			TheDatabase.tables.Clear();
			foreach (PropertyInfo property in dataContextType.GetProperties())
				if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(Table<>))
					TheDatabase.tables[property.PropertyType.GetGenericArguments()[0]] = new DynamicMetaTable(property);
			foreach (DynamicMetaTable table in TheDatabase.tables.Values)
				table.BuildMembers();
		}

		public DynamicMetaTable GetMetaTable(Type entityType)
		{
			DynamicMetaTable table;
			return tables.TryGetValue(entityType, out table) ? table : null;
		}

		public object CreateDataContext()
		{
			return Activator.CreateInstance(dataContextType);
		}
	}

	public class DynamicMetaTable
	{
		internal DynamicMetaTable(PropertyInfo dataContextProperty)
		{
			DataContextProperty = dataContextProperty;
			EntityType = dataContextProperty.PropertyType.GetGenericArguments()[0];
		}

		public Type EntityType { get; private set; }
		public PropertyInfo DataContextProperty { get; private set; }
		public List<DynamicMetaMember> MetaMembers { get; } = new List<DynamicMetaMember>();
		public List<DynamicMetaMember> IdentityMetaMembers { get; } = new List<DynamicMetaMember>();

		public DynamicMetaMember FindColumn(string name)
		{
			DynamicMetaMember member = MetaMembers.FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (member == null)
				throw new ArgumentException("Table " + EntityType.Name + " has no column " + name);
			return member;
		}

		internal void BuildMembers()
		{
			DynamicDatabase database = DynamicDatabase.TheDatabase;
			List<string> foreignKeyStorage = new List<string>();
			foreach (PropertyInfo property in EntityType.GetProperties())
			{
				ColumnAttribute column = Mapping<ColumnAttribute>(property);
				AssociationAttribute association = Mapping<AssociationAttribute>(property);
				if (column != null)
				{
					MetaMembers.Add(new DynamicMetaMember(this, property, column));
					if (column.IsPrimaryKey)
						IdentityMetaMembers.Add(MetaMembers.Last());
				}
				else if (association != null && association.IsForeignKey)
				{
					foreignKeyStorage.Add(association.ThisKey);
					MetaMembers.Add(new DynamicMetaForeignKeyMember(this, property, Mapping<ColumnAttribute>(EntityType.GetProperty(association.ThisKey)))
					{
						ParentMetaTable = database.GetMetaTable(property.PropertyType)
					});
				}
				else if (association != null)
				{
					MetaMembers.Add(new DynamicMetaChildrenMember(this, property, null)
					{
						ChildMetaTable = database.GetMetaTable(property.PropertyType.GetGenericArguments()[0])
					});
				}
			}
			foreach (DynamicMetaMember member in MetaMembers)
				member.ShouldBeDisplayedInAutoMode = !foreignKeyStorage.Contains(member.Name);
		}

		internal static T Mapping<T>(PropertyInfo property) where T : Attribute
		{
			return (T)Attribute.GetCustomAttribute(property, typeof(T));
		}
	}

	public class DynamicMetaMember
	{
		private readonly ColumnAttribute column;

		internal DynamicMetaMember(DynamicMetaTable table, PropertyInfo property, ColumnAttribute column)
		{
			MetaTable = table;
			MemberPropertyInfo = property;
			this.column = column;
		}

		public DynamicMetaTable MetaTable { get; private set; }
		public PropertyInfo MemberPropertyInfo { get; private set; }
		public string Name { get { return MemberPropertyInfo.Name; } }
		public Type Type { get { return MemberPropertyInfo.PropertyType; } }
		public bool ShouldBeDisplayedInAutoMode { get; internal set; }

		/// <summary>Required by a RequiredAttribute, or by a mapped column (for a foreign key, its key
		/// column) that cannot be null.</summary>
		public bool IsRequired { get { return Facet<RequiredAttribute>() != null || (column != null && !column.CanBeNull); } }
		public string RequiredErrorMessage { get { return Facet<RequiredAttribute>()?.ErrorMessage; } }
		public bool ConvertEmptyStringToNull { get { return Facet<DisplayFormatAttribute>()?.ConvertEmptyStringToNull ?? true; } }
		public string DataFormatString { get { return Facet<DisplayFormatAttribute>()?.DataFormatString; } }
		public string NullDisplayText { get { return Facet<DisplayFormatAttribute>()?.NullDisplayText; } }

		/// <summary>A string column whose database type is a text or MAX type.</summary>
		public bool IsLongString
		{
			get
			{
				string dbType = (column?.DbType ?? "").ToUpperInvariant();
				return Type == typeof(string) && (dbType.Contains("TEXT") || dbType.Contains("MAX"));
			}
		}

		internal T Facet<T>() where T : BaseMetadataAttribute
		{
			return TypeDescriptor.GetAttributes(MetaTable.EntityType).OfType<T>()
				.FirstOrDefault(a => Name.Equals(a.FieldName, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class DynamicMetaForeignKeyMember : DynamicMetaMember
	{
		internal DynamicMetaForeignKeyMember(DynamicMetaTable table, PropertyInfo property, ColumnAttribute keyColumn)
			: base(table, property, keyColumn)
		{
		}

		public DynamicMetaTable ParentMetaTable { get; internal set; }
	}

	public class DynamicMetaChildrenMember : DynamicMetaMember
	{
		internal DynamicMetaChildrenMember(DynamicMetaTable table, PropertyInfo property, ColumnAttribute column)
			: base(table, property, column)
		{
		}

		public DynamicMetaTable ChildMetaTable { get; internal set; }

		/// <summary>The child table's foreign key member of the same association.</summary>
		public DynamicMetaMember MetaMemberInOtherTable
		{
			get
			{
				string association = DynamicMetaTable.Mapping<AssociationAttribute>(MemberPropertyInfo).Name;
				return ChildMetaTable.MetaMembers.First(m => m is DynamicMetaForeignKeyMember
					&& DynamicMetaTable.Mapping<AssociationAttribute>(m.MemberPropertyInfo).Name == association);
			}
		}
	}

	/// <summary>Finds a site's field template: ~/FieldTemplates/{RenderHint or ForeignKey, Children, Text}
	/// with _Edit for editing and _Insert (else _Edit) for inserting, or null when there is none.</summary>
	public static class FieldTemplateManager
	{
		public static string GetFieldTemplatePath(object owner, DynamicMetaMember member, DynamicTemplateMode mode)
		{
			string kind = member is DynamicMetaForeignKeyMember ? "ForeignKey" : member is DynamicMetaChildrenMember ? "Children" : "Text";
			string[] suffixes = mode == DynamicTemplateMode.Insert ? new[] { "_Insert", "_Edit" } : new[] { mode == DynamicTemplateMode.Edit ? "_Edit" : "" };
			foreach (string name in new[] { member.Facet<RenderHintAttribute>()?.RenderHint, kind })
				foreach (string path in suffixes.Select(suffix => "~/FieldTemplates/" + name + suffix + ".ascx"))
					if (name != null && HostingEnvironment.VirtualPathProvider.FileExists(path))
						return path;
			return null;
		}
	}
}

/*
 * Supplies table and field display settings read from ~/metadata.xml. The file is parsed once and
 * kept in the ASP.NET cache with a file dependency, so editing the file evicts the entry and the
 * next lookup parses it again. Tables are matched by the entity type's simple name and fields by
 * property name. Each lookup returns a new list, which is empty when nothing is configured.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.ComponentModel;
using System.Web.DynamicData;



namespace Microsoft.Web.DynamicData.Metadata {

	internal class XmlMetadataProvider : IMetadataProvider {
		private readonly string _metadataKey = "metadataKey";
		private readonly string _metadataFilePath = "~/metadata.xml";
		private CacheWrapper _cacheWrapper;

		protected virtual CacheWrapper Cache {
			get {
				if(_cacheWrapper == null) {
					// Built on first use from HttpContext.Current.Cache, so that first use must
					// happen inside a web request.
					_cacheWrapper = new CacheWrapper(HttpContext.Current.Cache);
				}
				return _cacheWrapper;
			}
		}

		protected virtual string XmlFilePath {
			get {
				return System.Web.Hosting.HostingEnvironment.MapPath(_metadataFilePath);
			}
		}

		protected List<XmlTableMetadataContainer> Metadata {
			get {
				// Two requests that both find the entry missing each load the file; the later
				// Insert replaces the earlier one.
				List<XmlTableMetadataContainer> container = Cache[_metadataKey] as List<XmlTableMetadataContainer>;
				if(null == container) {
					container = LoadMetadata();
					Cache.Insert(_metadataKey, container, new CacheDependency(XmlFilePath));
				}
				return container;
			}
		}

		private List<XmlTableMetadataContainer> LoadMetadata() {
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			doc.XmlResolver = null;
			doc.Load(XmlFilePath);

			return XmlMetadataReader.ReadAllMetadata(doc);
		}

		public List<BaseMetadataAttribute> GetTableMetadata(Type tableType) {
			// The comparison uses only the type's simple name, so types with the same name in
			// different namespaces share settings. The first match wins.
			XmlTableMetadataContainer container = Metadata.Find(c => c.Name == tableType.Name);
			if(container != null) {
				// A copy is returned so that callers changing the list do not change the cached
				// metadata.
				return new List<BaseMetadataAttribute>(container.TableMetadata);
			}

			return new List<BaseMetadataAttribute>();
		}

		public List<BaseMetadataAttribute> GetFieldMetadata(PropertyDescriptor tableProperty) {
			XmlTableMetadataContainer container = Metadata.Find(c => c.Name == tableProperty.ComponentType.Name);
			if(container != null) {
				List<BaseMetadataAttribute> list;
				if(container.ColumnMetadata.TryGetValue(tableProperty.Name, out list)) {
					return new List<BaseMetadataAttribute>(list);
				}
			}

			return new List<BaseMetadataAttribute>();
		}
		#region CacheWrapper
		/// <summary>
		/// The virtual members let a subclass stand in for System.Web.Caching.Cache, which has no
		/// virtual members of its own.
		/// </summary>
		internal class CacheWrapper {
			private Cache Cache { get; set; }
			public CacheWrapper(Cache cache) { Cache = cache; }
			public virtual object this[string key] { get { return Cache[key]; } }
			public virtual void Insert(string key, object value, CacheDependency dependency) { Cache.Insert(key, value, dependency); }
		}
		#endregion
	}
}

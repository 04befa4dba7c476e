/*
 * Copies a data source of almost any shape into a DataTable for binding to list-style controls.
 * EvalDataSource chooses which columns to keep from the text and value field names, calls
 * SourceToTable, then ValidateDataSource rejects a null table or one without columns.
 * SourceToTable branches on the source's type: IDataReader, DataSet or DataTable (through
 * CopyTable), Array, and finally IQueryable or IEnumerable, read through reflection. An empty
 * reader or sequence leaves the table with no columns, so validation then throws.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.DynamicData;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Reflection;
using System.Web.UI;

namespace System.Web.Mvc
{
    internal class MvcControlDataBinder
    {
	
		/// <summary>
		/// With only a text field or only a value field, that field is the one key. Otherwise the keys
		/// are value field then text field, the same Value/Text order the Array branch produces.
		/// </summary>
		internal static DataTable EvalDataSource(object dataSource,
			string textField, string valueField) {

			// will hold the resulting data table
			DataTable tbl = null;

			if(string.IsNullOrEmpty(textField) && string.IsNullOrEmpty(valueField)) {
				// just try to bind to this thing
				tbl = SourceToTable(dataSource);
				ValidateDataSource(tbl);
			}
			else {

				if(!string.IsNullOrEmpty(textField) && string.IsNullOrEmpty(valueField)) {
					tbl = SourceToTable(dataSource, textField);
				} else if(string.IsNullOrEmpty(textField)) {
					tbl = SourceToTable(dataSource, valueField);
				} else {
					tbl = SourceToTable(dataSource,valueField, textField);
				}

				ValidateDataSource(tbl);
			}

			

			return tbl;
		}

		/// <summary>
		/// Both failures throw a plain Exception, so callers cannot tell them apart by type.
		/// </summary>
		internal static void ValidateDataSource(DataTable tbl) {

			// ensure that the data source exists and has some columns
			if(tbl == null) {
				throw new Exception("Invalid data source. There must be at least" +
					" one column/property present");
			}

			if(tbl.Columns.Count < 1) {
				throw new Exception("Invalid data source. Must be IEnumerable," +
					" IQueryable, a DataSet, a DataTable, or an IDataReader");
			}
		}

		/// <summary>
		/// Columns are matched without regard to case. Source names are lowercased and trimmed,
		/// keeper names only lowercased, and kept columns take the lowercased name: a kept
		/// "ProductName" becomes "productname". A keeper that names no source column adds nothing.
		/// </summary>
		internal static DataTable CopyTable(DataTable tblFrom,  object[] keeperColumns) {
			// new data table that hows the columns we want data to live in
			DataTable tblToReturn = new DataTable();

			string colName;
			if(keeperColumns != null) {
				// create new columns based on what the user wants to see
				foreach(DataColumn col in tblFrom.Columns) {
					colName = col.ColumnName.ToLower().Trim();
					foreach(object keep in keeperColumns) {
						if(keep.ToString().ToLower().Equals(colName)) {
							tblToReturn.Columns.Add(colName);
							break;
						}
					}
				}
			} else {
				// no columns specified just use the source tables
				tblToReturn = tblFrom.Clone();
			}

			// copy the data
			DataRow newRow;
			foreach(DataRow row in tblFrom.Rows) {
				newRow = tblToReturn.NewRow();
				foreach(DataColumn col in tblToReturn.Columns) {
					// The row is read by the new table's column name. DataRow name lookup falls
					// back to a case-insensitive match, which is how the lowercased names still
					// find the source columns.
					newRow[col.ColumnName] = row[col.ColumnName];
				}
				tblToReturn.Rows.Add(newRow);
			}

			 
			return tblToReturn;
		}

		internal static DataTable SourceToTable(object dataSource) {
			// Passing null to the params parameter gives a null array, not an array holding null,
			// so every branch takes its "all columns" path.
			return SourceToTable(dataSource, null);
		}

		internal static DataTable SourceToTable(object dataSource,
			params object[] dataSourceKeys) {
			
			DataTable tbl = new DataTable();

			IEnumerator enumerator = null;

			if(dataSource is IDataReader) {
				// an idatareader
				IDataReader rdr = (dataSource as IDataReader);
				if(dataSourceKeys != null) {
					foreach(object key in dataSourceKeys) {
						DataColumn c = new DataColumn();
						c.ColumnName = key.ToString();
						tbl.Columns.Add(c);
					}
				}

				// Each field is stored through ToString, so every value becomes a string and
				// DBNull becomes "". The reader is closed once it has been read, so the caller
				// cannot read it again.
				while(rdr.Read()) {
					DataRow row = tbl.NewRow();
					string val = "";
					if(dataSourceKeys != null) {
						foreach(object key in dataSourceKeys) {
							val = rdr[key.ToString()].ToString();
							row[key.ToString()] = val;
						}
					} else {
						// no specified columns, so add them all
						if(tbl.Columns.Count == 0) {
							for(int k = 0; k < rdr.FieldCount; k++) {
								DataColumn c = new DataColumn(rdr.GetName(k));
								tbl.Columns.Add(c);
							}
						}
						foreach(DataColumn col in tbl.Columns) {
							val = rdr[col.ColumnName].ToString();
							row[col.ColumnName] = val;
						}
						
					}

					tbl.Rows.Add(row);
				}
				rdr.Close();
			} else if(dataSource is DataSet || dataSource is DataTable) {
				// a dataset is more specified, go before ienumerable
				DataTable tblSource = null;
				if(dataSource is DataSet) {
					DataSet ds = dataSource as DataSet;
					if(ds.Tables.Count > 0)
						tblSource = ds.Tables[0];
				} else {
					tblSource = dataSource as DataTable;
				}

				if(tblSource != null)
					tbl = CopyTable(tblSource, dataSourceKeys);
				
			} else if (dataSource is Array) {
				// The keys are ignored for arrays. Each element's ToString fills both columns, so
				// new[] {1, 2} gives the rows ("1","1") and ("2","2").
				tbl.Columns.Add("Value");
				tbl.Columns.Add("Text");
				IEnumerable items = dataSource as IEnumerable;
				enumerator = items.GetEnumerator();
				while(enumerator.MoveNext()) {
					DataRow row = tbl.NewRow();
					row[0] = enumerator.Current.ToString();
					row[1] = row[0];
					tbl.Rows.Add(row);
				}
			} else {

				// IQueryable is tested first, and calling GetEnumerator on it runs the query
				// against its provider.
				if(dataSource is IQueryable) {
					IQueryable q = (dataSource as IQueryable);
					enumerator = q.GetEnumerator();
				} else if(dataSource is IEnumerable) {
					IEnumerable en = (dataSource as IEnumerable);
					enumerator = en.GetEnumerator();
				}

				if(enumerator != null) {

					PropertyInfo[] properties = null;
					int rowCounter = 0;
					while(enumerator.MoveNext()) {
						if(rowCounter == 0) {
							// The properties come from the first element's runtime type and are
							// reused for every later element, which must therefore share that
							// type. An empty sequence creates no columns.
							properties = enumerator.
								Current.GetType().GetProperties();

							if(dataSourceKeys != null) {
								foreach(object key in dataSourceKeys) {
									tbl.Columns.Add(new DataColumn(key.ToString()));
								}
							} else {
								// no specified columns, use all available
								foreach(PropertyInfo property in properties) {
									tbl.Columns.Add(new DataColumn(property.Name));
								}
							}

						}

						DataRow row = tbl.NewRow();

						PropertyInfo p = null;
						if(dataSourceKeys != null) {
							foreach(object key in dataSourceKeys) {
								p = HtmlExtensionUtility.FindProp(key.ToString(),
								properties);
								// Unlike the reader branch, the value goes into the row as the
								// property's own object, not as its ToString result.
								row[key.ToString()] = p.GetValue(enumerator.Current, null);
							}
						} else {
							foreach(PropertyInfo property in properties) {
								row[property.Name] = property.GetValue(enumerator.Current, null);
							}
						}

						tbl.Rows.Add(row);

						rowCounter++;
					}
				} else {
					// Reached for anything that is not enumerable, such as a single plain object.
					throw new Exception("Can't bind to that data source. Consider" +
						" using an IEnumerable data source such as an Array or" +
						" collection");
				}

			}

			return tbl;
		}

	}
}

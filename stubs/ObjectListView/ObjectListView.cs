// Stand-in for BrightIdeasSoftware.ObjectListView and OLVColumn (the ObjectListView library, which NuGet
// does not serve here). Only the members that ctrl_SelectExistingInstall and its designer use: a
// details ListView that shows one row per model object, each cell taken from the column's
// AspectGetter or from the model's public property named by AspectName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
	public delegate object AspectGetterDelegate(object rowObject);

	public class OLVColumn : ColumnHeader
	{
		public string AspectName { get; set; }
		public string AspectToStringFormat { get; set; }
		public bool IsEditable { get; set; }
		public AspectGetterDelegate AspectGetter { get; set; }

		/// <summary>
		/// The cell text for one model: AspectGetter first, else the AspectName property, formatted
		/// with AspectToStringFormat when one is given.
		/// </summary>
		public string GetStringValue(object rowObject)
		{
			object value = null;
			if (AspectGetter != null)
			{
				value = AspectGetter(rowObject);
			}
			else if (!string.IsNullOrEmpty(AspectName) && rowObject != null)
			{
				PropertyInfo property = rowObject.GetType().GetProperty(AspectName);
				if (property != null)
				{
					value = property.GetValue(rowObject, null);
				}
			}

			if (value == null)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(AspectToStringFormat))
			{
				return string.Format(AspectToStringFormat, value);
			}
			return value.ToString();
		}
	}

	public class ObjectListView : ListView, ISupportInitialize
	{
		private readonly List<OLVColumn> _allColumns = new List<OLVColumn>();

		public List<OLVColumn> AllColumns
		{
			get { return _allColumns; }
		}

		public void BeginInit()
		{
			BeginUpdate();
		}

		public void EndInit()
		{
			EndUpdate();
		}

		/// <summary>
		/// Replaces all rows with one row per model. Each row's Tag holds its model.
		/// </summary>
		public void SetObjects(IEnumerable modelObjects)
		{
			BeginUpdate();
			try
			{
				Items.Clear();
				if (modelObjects == null)
				{
					return;
				}
				List<OLVColumn> columns = Columns.OfType<OLVColumn>().ToList();
				foreach (object model in modelObjects)
				{
					var item = new ListViewItem(columns.Count > 0 ? columns[0].GetStringValue(model) : model.ToString());
					for (int i = 1; i < columns.Count; i++)
					{
						item.SubItems.Add(columns[i].GetStringValue(model));
					}
					item.Tag = model;
					Items.Add(item);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// The model of the only selected row, or null when none or several are selected. Setting
		/// it selects that model's row alone (null clears the selection).
		/// </summary>
		public object SelectedObject
		{
			get
			{
				return SelectedItems.Count == 1 ? SelectedItems[0].Tag : null;
			}
			set
			{
				foreach (ListViewItem item in Items)
				{
					item.Selected = value != null && Equals(item.Tag, value);
				}
			}
		}
	}
}

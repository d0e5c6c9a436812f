// Stand-in for the SourceGrid2 grid library: the cells and models the form names.
namespace SourceGrid2.DataModels
{
	public interface IDataModel
	{
	}
}

namespace SourceGrid2.VisualModels
{
	public class Common
	{
	}

	public class FlatHeader : Common
	{
		public static readonly FlatHeader ColumnHeader = new FlatHeader();
	}
}

namespace SourceGrid2.Cells.Real
{
	public class Cell
	{
		private object _Value;
		private SourceGrid2.VisualModels.Common _VisualModel;
		private string _ToolTipText;

		public Cell(object value, SourceGrid2.DataModels.IDataModel editor, SourceGrid2.VisualModels.Common visualModel)
		{
			_Value = value;
			_VisualModel = visualModel;
		}

		public object Value
		{
			get { return _Value; }
		}

		public SourceGrid2.VisualModels.Common VisualModel
		{
			get { return _VisualModel; }
			set { _VisualModel = value; }
		}

		/// <summary>
		/// A plain string, so any thread may read it.
		/// </summary>
		public string ToolTipText
		{
			get { return _ToolTipText; }
			set { _ToolTipText = value; }
		}
	}

	public class ColumnHeader : Cell
	{
		public ColumnHeader(string text) : base(text, null, null)
		{
		}
	}
}

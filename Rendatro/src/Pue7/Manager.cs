/*
 * Gives the application one shared ScaleCollection, rooted in a PUE7_SCALES folder beside the
 * executable, and maps table identifiers to the column layout of their record types. It also
 * relays progress and import-error notifications from other code to whoever subscribes to its two
 * static events.
 */
using System;
using System.Windows.Forms;
using System.IO;

using Rendatro.Streaming;

using Rendatro.Devices.PUE7.Database;

namespace Rendatro.Pue7
{
	public static class Manager
	{
		public const string SCALES_DIRECTORY_NAME = "PUE7_SCALES";
		public static readonly string StartupPath;
		public static readonly ScaleCollection Scales;		

		public static event EventHandler<ProgressEventArgs> Progress;
		public static event EventHandler<ImportErrorEventArgs> ImportError;

		/// <summary>
		/// Runs once, on first use of Manager. The ScaleCollection constructor creates the folder
		/// if needed and loads the scales already stored in it.
		/// </summary>
		static Manager()
		{
			StartupPath = Application.StartupPath;
			Scales = new ScaleCollection(Path.Combine(StartupPath, SCALES_DIRECTORY_NAME));
		}

		/// <summary>
		/// Returns null for any table value not listed below.
		/// </summary>
		public static SequentialItem[] GetColumnInfo(TablesForRead tableID)
		{
			switch (tableID)
			{
				case TablesForRead.Weights: return Utils.GetSequentialInfo<WeightRecord>();
				case TablesForRead.KTP_Controls: return Utils.GetSequentialInfo<KTPControlRecord>();
				case TablesForRead.KTP_Average_Tares: return Utils.GetSequentialInfo<KTPAverageTaresRecord>();

				case TablesForRead.Goods: return Utils.GetSequentialInfo<GoodsRecord>();
				case TablesForRead.Operators: return Utils.GetSequentialInfo<OperatorRecord>();
				case TablesForRead.Labels: return Utils.GetSequentialInfo<LabelRecord>();
				case TablesForRead.Packages: return Utils.GetSequentialInfo<PackageRecord>();
				case TablesForRead.Contractors: return Utils.GetSequentialInfo<ContractorRecord>();
				case TablesForRead.StockRooms: return Utils.GetSequentialInfo<StockroomRecord>();
				case TablesForRead.UniversalVariables: return Utils.GetSequentialInfo<UniversalVariableRecord>();
				case TablesForRead.RecipeReports: return Utils.GetSequentialInfo<RecipeReportRecord>();
				case TablesForRead.Recipes: return Utils.GetSequentialInfo<RecipeRecord>();
			}
			return null;
		}

		/// <summary>
		/// Enum.Parse matches names case-sensitively and throws ArgumentException for an unknown
		/// name. A numeric string such as "99" parses even when no such value is defined, and then
		/// yields null.
		/// </summary>
		public static SequentialItem[] GetColumnInfo(string tableName)
		{
			return GetColumnInfo((TablesForRead)Enum.Parse(typeof(TablesForRead), tableName));
		}

		internal static void OnProgress(object sender, ProgressEventArgs progress)
		{
			if (Progress == null) return;
			Progress(sender, progress);
		}

		internal static void OnImportError(object sender, ImportErrorEventArgs error)
		{
			if (ImportError == null) return;
			ImportError(sender, error);
        }
    }
}

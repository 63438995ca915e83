/*
 * Keeps the local SQLite schema and its stored version in step with the code. CreateTables runs
 * each CREATE TABLE IF NOT EXISTS script inside one transaction. ExecuteMigrationScripts calls
 * CreateTables, reads the stored version through the repository and, when that version is below
 * DataBaseVersion, records DataBaseVersion in Settings and returns true. Because of IF NOT EXISTS,
 * an existing table is never altered, so a column added to a script only reaches devices that
 * create that table afresh.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// Brings the local database schema up to date; true means a migration ran.
	/// </summary>
	public class MigrationManager
	{
		/// <summary>
		/// Raising this makes ExecuteMigrationScripts return true once on each device whose stored
		/// version is lower. With stored 1 against 2, the check 1 &gt;= 2 fails and "2" is written.
		/// With stored 1 against 1, the method returns false.
		/// </summary>
		const int DataBaseVersion = 1;

		// Schema of version 1: the tables and columns that Repository reads and writes.
		static readonly string[] Scripts =
		{
			"CREATE TABLE IF NOT EXISTS Settings ([Key] TEXT, [Value] TEXT)",
			"CREATE TABLE IF NOT EXISTS Folder (Id TEXT PRIMARY KEY, Name TEXT, IsMasterFolder INTEGER DEFAULT 0, PublishedDate TEXT, UpdatedDate TEXT, ContentPublishingType TEXT, IsDownloaded INTEGER DEFAULT 0, WidgetLayoutId TEXT, Deleted INTEGER DEFAULT 0, [Group] TEXT, [Order] INTEGER DEFAULT 0)",
			"CREATE TABLE IF NOT EXISTS Structure (Id TEXT PRIMARY KEY, NodeId TEXT, ParentId TEXT, TableName TEXT)",
			"CREATE TABLE IF NOT EXISTS ArticleHtml (Id TEXT PRIMARY KEY, Name TEXT, Summary TEXT, Content TEXT, PlainTextContent TEXT, ImageId TEXT, WebLink TEXT, PublishedDate TEXT, UpdatedDate TEXT, IsFreeContent INTEGER DEFAULT 0)",
			"CREATE TABLE IF NOT EXISTS ArticlePdf (Id TEXT PRIMARY KEY, Name TEXT, Summary TEXT, PdfFileLocation TEXT, PublishedDate TEXT, IsFreeContent INTEGER DEFAULT 0)",
			"CREATE TABLE IF NOT EXISTS WidgetLayout (Id TEXT PRIMARY KEY, ParentId TEXT, WidgetId TEXT, ContentNodeIds TEXT)",
			"CREATE TABLE IF NOT EXISTS Widget (Id TEXT PRIMARY KEY, Name TEXT, StyleProperties TEXT, ClassName TEXT, DataQuery TEXT)",
			"CREATE TABLE IF NOT EXISTS Image (Id TEXT PRIMARY KEY, ParentId TEXT, Location TEXT, Caption TEXT)",
			"CREATE TABLE IF NOT EXISTS ContentReferences (ParentId TEXT, ReferenceId TEXT, Text TEXT, UNIQUE (ParentId, ReferenceId))",
			"CREATE TABLE IF NOT EXISTS UserContent (Id TEXT PRIMARY KEY, UserId TEXT, ArticleId TEXT, ContentType TEXT, Deleted INTEGER DEFAULT 0, UpdateDate TEXT, Content TEXT)",
			"CREATE TABLE IF NOT EXISTS MCQTest (ArticleId TEXT, QuestionIds TEXT)",
			"CREATE TABLE IF NOT EXISTS Form (Id TEXT PRIMARY KEY, FormType TEXT, QuestionIds TEXT)",
			"CREATE TABLE IF NOT EXISTS FormQuestion (Id TEXT PRIMARY KEY, InputType TEXT, QuestionText TEXT, Options TEXT)",
			"CREATE TABLE IF NOT EXISTS User (Id TEXT PRIMARY KEY, IsAuthorized INTEGER DEFAULT 0, IsCurrentUser INTEGER DEFAULT 0, LastAuth TEXT, UserToken TEXT, UserEmail TEXT, RpsMembershipId TEXT, LoginType TEXT, PermissionList TEXT, CPDYear TEXT, ActiveCPDYear TEXT)",
			"CREATE TABLE IF NOT EXISTS ErrorLog (Id INTEGER PRIMARY KEY AUTOINCREMENT, ExceptionMessage TEXT, StackTrace TEXT, DateStamp TEXT, AppId TEXT)"
		};

		/// <summary>
		/// Used only to read the stored version.
		/// </summary>
		readonly Repository _contentRepository;

		public MigrationManager(Repository contentRepository)
		{
			_contentRepository = contentRepository;
		}

		/// <summary>
		/// Creates the tables that are missing; App calls it before anything reads them, with or without a network.
		/// </summary>
		public static void CreateTables()
		{
			using (var connection = DependencyService.Get<ISQLiteService>().GetConnection())
			{
				// If any script throws, the tables created earlier in this run are rolled back and
				// the exception reaches the caller.
				connection.RunInTransaction(() =>
				{
					// No script refers to another table, so their order has no effect.
					foreach (var script in Scripts)
					{
						connection.Execute(script);
					}
				});
			}
		}

		/// <summary>
		/// True (a first start: the initial download follows) until the version has been written once.
		/// </summary>
		public bool ExecuteMigrationScripts()
		{
			// Ensures the Settings table exists before its version is read.
			CreateTables();
			if (_contentRepository.GetCurrentDBVersion() >= DataBaseVersion)
			{
				return false;
			}
			using (var connection = DependencyService.Get<ISQLiteService>().GetConnection())
			{
				// This is an insert, not an update: Settings has no key constraint, so each
				// version written adds its own row.
				connection.Execute("INSERT INTO Settings ([Key], [Value]) VALUES (?, ?)", "DataBaseVersion", DataBaseVersion.ToString());
			}
			// Later calls return false until DataBaseVersion is raised again.
			return true;
		}
	}
}

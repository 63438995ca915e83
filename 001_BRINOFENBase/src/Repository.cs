/*
 * Wraps the app's local SQLite database in one class of query and write helpers for folders,
 * articles, structure nodes, widgets, images, settings, user content, forms, users and error logs.
 * Most methods build a SQL string, pass it to a synchronous BaseRepository or to its async twin
 * BaseRepositoryAsync, and map the rows onto model types. Most single-row lookups return the first
 * row, or null, an empty string or a sentinel when nothing matches. Structure rows tie each node
 * to its parent and name the table that holds the node's data, so many lookups join Structure with
 * Folder, ArticleHtml or another table to walk the content tree. The Settings table serves as a
 * key/value store for the root node ids, text size, database version, flags and logged error
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using BRINOFEN.Base.Models;
using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Models.Logging;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Models.Structure;
using Image = BRINOFEN.Base.Models.Structure.Image;

namespace BRINOFEN.Base
{
    public class Repository
    {
        /// <summary>
        /// Used by the Async methods; both this and the synchronous repository below are created
        /// once in the constructor and never reassigned.
        /// </summary>
        BaseRepositoryAsync baseRepoAsync;
        BaseRepository baseRepo;

        public Repository() {
            baseRepo = new BaseRepository();
            baseRepoAsync = new BaseRepositoryAsync();
        }

        #region GENERIC
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null input stays null and then renders as nothing when concatenated
        /// into the query.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Returns whatever bool BaseRepository.ExecuteScalarCommand reports for the command; the
        /// async overload below does the same through BaseRepositoryAsync.
        /// </summary>
        public bool ExecuteSQLCommand(string command)
        {
            return baseRepo.ExecuteScalarCommand(command);
        }

        public async Task<bool> ExecuteSQLCommandAsync(string command)
        {
            return await baseRepoAsync.ExecuteScalarCommand(command);
        }

        /// <summary>
        /// Runs all commands on one fresh connection inside a single transaction. A command that
        /// throws is skipped and the loop goes on, so the commit keeps every command that did
        /// succeed. Exceptions from getting the connection, committing or closing are caught as
        /// well, so the method neither returns nor throws any failure to the caller.
        /// </summary>
        public void StandaloneBulkTransaction(List<string> commands)
        {
            try
            {
                // The using declaration disposes the connection when the try block ends, after the
                // explicit Close below.
                using var connection = DependencyService.Get<ISQLiteService>().GetConnection();
                connection.BeginTransaction();
                foreach (var command in commands) {
                    try {
                        connection.Execute(command);
                    }
                    catch (Exception e) { }
                }
                connection.Commit();
                connection.Close();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deletes the rows of every table except Form and FormQuestion; tables themselves are
        /// kept, only emptied. For Settings the DataBaseVersion row survives, so
        /// GetCurrentDBVersion still reads the stored version after a reset.
        /// </summary>
        public void ResetAppDatabase() {

            string query = @"SELECT name as TableName FROM sqlite_master
                                         WHERE type = 'table' AND name != 'Form'  AND name != 'FormQuestion'";
            // When the RootParentId application resource equals this fixed id, the WidgetLayout
            // and Widget tables are also left untouched.
            if ((string)Application.Current.Resources["RootParentId"] == "366D49E4-E8DB-476A-B739-9168578BD452")
            {
                query += " AND name != 'WidgetLayout' AND name != 'Widget'";
            }
            // Only the TableName alias is read from each sqlite_master row, mapped onto
            // Structure.TableName.
            var tableList = baseRepo.GetQuery<Structure>(query);
            foreach(var table in tableList) {
                var queryString = "DELETE FROM " + table.TableName;
                if (table.TableName == "Settings")
                {
                    queryString = "DELETE FROM " + table.TableName + " WHERE [Key] != 'DataBaseVersion'";
                }
                baseRepo.ExecuteScalarCommand(queryString);
            }
        }

        #endregion
        #region FOLDER
        public async Task<bool> GetFolderIsFreeAsync(string folderId) {
            return false;
        }

        public bool GetFolderIsFree(string folderId)
        {
            return false;
        }

        public Folder GetFolder(string folderId)
        {
            // The id is compared as exact text; SQLite's default comparison is case-sensitive, and
            // unlike GetFolders this lookup does not lowercase it. No match gives null.
            var query = "SELECT * FROM Folder WHERE Id = '" + folderId + "'";
            return baseRepo.GetQuery<Folder>(query).FirstOrDefault();
        }

        public Folder GetFolderByQuery(string query)
        {
            return baseRepo.GetQuery<Folder>(query).FirstOrDefault();
        }

        public List<Folder> GetFoldersByQuery(string query)
        {
            return baseRepo.GetQuery<Folder>(query);
        }

        public Folder GetFolderName(string folderId)
        {
            // Only Name is selected, so every other property of the returned Folder keeps its
            // default value.
            var query = "SELECT Name FROM Folder WHERE Id = '" + folderId + "'";
            return baseRepo.GetQuery<Folder>(query).FirstOrDefault();
        }

        public Folder GetFolderNameAndIsMaster(string folderId) {
            // Only Name and IsMasterFolder are filled in on the returned Folder.
            var query = "SELECT Name, IsMasterFolder FROM Folder WHERE Id = '" + folderId + "'";
            return baseRepo.GetQuery<Folder>(query).FirstOrDefault();
        }

        /// <summary>
        /// Finds the sibling folder (same Structure parent as id) with the latest PublishedDate
        /// that is still earlier than id's own. Example: siblings published at t1 &lt; t2 &lt; t3
        /// and id is the t3 folder, so the t2 folder comes back. Returns null when id is the
        /// earliest sibling or has no Structure row.
        /// </summary>
        public Folder GetPreviousFolder(string id) {
            var query = $@"SELECT * FROM Folder f 
                           INNER JOIN Structure s
                            ON s.NodeId = f.Id
                           WHERE s.ParentId = (SELECT ParentId FROM Structure
                                               WHERE NodeId = '{id}') 
                           AND f.PublishedDate < (SELECT PublishedDate FROM Folder
                                                  WHERE Id = '{id}')
                           ORDER BY f.PublishedDate DESC
                           LIMIT 1";

            var folders = baseRepo.GetQuery<Folder>(query);
            if (folders != null && folders.Count > 0)
            {
                return folders.FirstOrDefault();
            }
            return null;
        }
        #endregion
        #region ARTICLE
        public ArticleHtml GetArticleHtmlByQuery(string query)
        {
            return baseRepo.GetQuery<ArticleHtml>(query).FirstOrDefault();
        }
        /// <summary>
        /// Returns the parent folder's id if it is a master folder; otherwise returns the
        /// grandparent folder's id without checking its IsMasterFolder flag. Only two levels are
        /// looked at, unlike GetParentMasterFolderForNodeId, which climbs until it finds a master.
        /// Empty string when the parent or grandparent folder is not found.
        /// </summary>
        public string GetMasterParentFolderId(string articleId) {
            var parentFolder = GetParentFolderForNodeId(articleId);
            if (parentFolder == null) {
                return string.Empty;
            }
            return parentFolder.IsMasterFolder ? parentFolder.Id : GetParentFolderForNodeId(parentFolder.Id)?.Id ?? string.Empty;
        }

        public string GetTitleForArticleHtml(string articleId)
        {
            var query = $"SELECT a.Name FROM ArticleHtml a WHERE a.Id = '{articleId}'";
            // Only Name is selected; a missing article gives null rather than an empty string.
            var article = baseRepo.GetQuery<ArticleHtml>(query).FirstOrDefault();
            return article?.Name;
        }

        public string GetContentForArticleHtml(string articleId)
        {
            string query = $"SELECT a.Content FROM ArticleHtml a WHERE a.Id = '{articleId}'";
            var result = baseRepo.GetQuery<ArticleHtml>(query);
            // An empty result yields an empty string, but a found row whose Content is null still
            // returns null.
            if (result == null || result.FirstOrDefault() == null) {
                return string.Empty;
            }
            return result.FirstOrDefault().Content;
        }

        public async Task<string> GetContentForArticleHtmlAsync(string articleId)
        {
            string query = $"SELECT a.Content FROM ArticleHtml a WHERE a.Id = '{articleId}'";
            // Same lookup as the synchronous version: no row gives an empty string, a row with
            // null Content gives null.
            var result = (await baseRepoAsync.GetQueryAsync<ArticleHtml>(query)).FirstOrDefault();
            return result == null ? string.Empty : result.Content;
        }

        public List<ArticleHtml> GetArticleHtmlsByQuery(string query)
        {
            return baseRepo.GetQuery<ArticleHtml>(query);
        }

        /// <summary>
        /// Lowercases and quotes each id for an IN list, e.g. ["AB","cd"] becomes IN ( 'ab','cd' );
        /// matches therefore depend on ids being stored in lower case.
        /// </summary>
        public List<ArticleHtml> GetArticleHtmls(List<string> nodeIds) {
            var query = "SELECT * FROM ArticleHtml WHERE Id IN ( "
                + string.Join(",", nodeIds.Select(n => "'" + n.ToLower() + "'")) + " )";
            return baseRepo.GetQuery<ArticleHtml>(query);
        }

        public string GetContentPathForArticlePdf(string articleId)
        {
            string query = $"SELECT a.PdfFileLocation FROM ArticlePdf a WHERE a.Id = '{articleId}'";
            // A missing row or a null PdfFileLocation both come back as an empty string.
            return baseRepo.GetQuery<ArticlePdf>(query).FirstOrDefault()?.PdfFileLocation ?? string.Empty;
        }

        /// <summary>
        /// Two queries: the first reads the node's ParentId from Structure, the second the Name of
        /// the Folder with that id. Empty string when the node has no Structure row; null when the
        /// parent is not a Folder row.
        /// </summary>
        public string GetArticleParentName(string itemId)
        {
            // 1. get parentId
            var query = $"SELECT ParentId FROM Structure WHERE NodeId = '{itemId}' LIMIT 1";
            var result = baseRepo.GetQuery<Structure>(query);
            if (result == null || result.Count == 0)
            {
                return string.Empty;
            }
            var parentId = result.FirstOrDefault().ParentId;

            // 2. get parent name
            var query2 = $"SELECT f.Name FROM Folder f WHERE f.Id = '{parentId}'";
            var result2 = baseRepo.GetQuery<Folder>(query2);
            return result2.FirstOrDefault()?.Name;
        }

        /// <summary>
        /// Takes a parent id: GetStructure picks the child with the latest NodePublishedDate, and
        /// that child is then loaded as an ArticleHtml. Null when the parent has no children or the
        /// picked child is not an ArticleHtml row.
        /// </summary>
        public ArticleHtml GetFirstArticleFromIssue(string nodeId)
        {
            var structure = GetStructure(nodeId);
            return structure == null ? null : GetArticleHtml(structure.NodeId);
        }

        public ArticleHtml GetLatestArticleFromIssue(string parentId)
        {
            // The join limits candidates to ArticleHtml children of parentId; the newest
            // PublishedDate wins and null is returned when there is none.
            var query = $@"SELECT * FROM ArticleHtml a
                            INNER JOIN Structure s
                                ON s.NodeId = a.Id
                            WHERE s.ParentId = '{parentId}'
                            ORDER BY a.PublishedDate DESC
                            LIMIT 1";
            var article = baseRepo.GetQuery<ArticleHtml>(query);
            if (article != null && article.Count > 0)
            {
                return article.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Returns ArticleHtml objects consisting of Id and Name whose plain text content contains the search term
        /// </summary>
        /// <param name="searchTerm"></param>
        /// <returns></returns>
        public async Task<List<ArticleHtml>> SearchLocalArticlesAsync(string searchTerm)
        {
            // Quotes in the term are escaped, but % and _ inside it still act as LIKE wildcards;
            // SQLite's LIKE ignores case for ASCII letters, so "Heart" also finds "heart".
            var query = $"SELECT Id, Name FROM ArticleHtml WHERE PlainTextContent LIKE '%{EscapeSql(searchTerm)}%'";
            return await baseRepoAsync.GetQueryAsync<ArticleHtml>(query);
        }

        /// <summary>
        /// Loads every child of parentId and sorts in memory by NodePublishedDate. The sort
        /// compares strings, so it follows time order only while all dates share one sortable text
        /// format. Null when the query yields null, otherwise the newest child or null for no
        /// children.
        /// </summary>
        public Structure GetStructure(string parentId)
        {
            var query = $"SELECT * FROM Structure WHERE ParentId = '{parentId}'";
            var structure = baseRepo.GetQuery<Structure>(query);
            if(structure == null)
            {
                return null;
            }

            return structure.OrderByDescending(n => n.NodePublishedDate).FirstOrDefault();
        }

        /// <summary>
        /// The newest ArticleHtml.UpdatedDate among the folder's children is aliased as
        /// NodePublishedDate so it fits a Structure; that is the only field set. Null when the
        /// folder has no article children.
        /// </summary>
        public Structure GetLatestUpdatedArticleInFolder(string parentId) {
            var query = $@"SELECT a.UpdatedDate as NodePublishedDate FROM Structure s
                                        INNER JOIN ArticleHtml a
                                        ON a.Id = s.NodeId
                                        WHERE ParentId = '{parentId}'
                                        ORDER BY a.UpdatedDate DESC
                                        LIMIT 1
                                        ";
            return baseRepo.GetQuery<Structure>(query).FirstOrDefault();
        }

        /// <summary>
        /// Depth-first walk: children whose TableName contains "Folder" are descended into, all
        /// others are appended in query order. Example: parent P holds folder F (articles a1, a2)
        /// then article a3, giving a1, a2, a3. Results accumulate in the caller's list, which must
        /// already exist.
        /// </summary>
        public void GetStructureNestedChildren(string parentId, ref List<Structure> nestedChildren)
        {
            var query = $"SELECT * FROM Structure WHERE ParentId = '{parentId}'";
            var structure = baseRepo.GetQuery<Structure>(query);

            foreach (var item in structure)
            {
                if (item.TableName.Contains("Folder"))
                {
                    GetStructureNestedChildren(item.NodeId, ref nestedChildren);
                }
                else
                {
                    nestedChildren.Add(item);
                }
            }
        }

        public async Task<List<Structure>> GetChildStructureNodesOfGroupAsync(string group)
        {
            // Group is bracketed because GROUP is an SQL keyword; the result covers every folder
            // in that group regardless of its parent, with the folder's PublishedDate carried as
            // NodePublishedDate.
            var query = $"SELECT s.NodeId, s.TableName, x.PublishedDate as NodePublishedDate FROM Structure s INNER JOIN Folder x ON s.NodeId = x.Id WHERE x.[Group] = '{group}'";
            return await baseRepoAsync.GetQueryAsync<Structure>(query);
        }

        /// <summary>
        /// First reads the TableName of one child (LIMIT 1 with no ORDER BY), then joins Structure
        /// with that table for all children of parentId. Only children stored in that same table
        /// survive the second query's inner join. Errors in the first query and an empty first
        /// result both give an empty list; errors in the second query propagate to the caller.
        /// </summary>
        public async Task<List<Structure>> GetChildStructureNodesAsync(string parentId) {
            var query = $"SELECT TableName FROM Structure WHERE ParentId = '{parentId}' LIMIT 1";
            var result = new List<Structure>();
            try
            {
                result = await baseRepoAsync.GetQueryAsync<Structure>(query);
            }
            catch (Exception e) {
                return new List<Structure>();
            }

            if (result == null || result.Count == 0)
            {
                return new List<Structure>();
            }

            var tableName = result.FirstOrDefault().TableName;

            var query2 = $"SELECT s.NodeId, s.TableName, x.PublishedDate as NodePublishedDate FROM Structure s INNER JOIN {tableName} x ON s.NodeId = x.Id WHERE ParentId = '{parentId}'";
            // used to filter out items that have been "deleted"
            if (tableName == "Folder")
            {
                query2 += " AND x.Deleted = 0";
            }
            return await baseRepoAsync.GetQueryAsync<Structure>(query2);
        }

        /// <summary>
        /// Picks columns by table kind: a table name containing "Folder" supplies name, download
        /// flag, master flag and date; one containing "ArticleHtml" supplies name and date; any
        /// other table supplies only the name. The Folder test runs first, so it wins when a name
        /// contains both.
        /// </summary>
        public async Task<List<Structure>> GetChildStructureNodesWithNameAsync(string id, string table) {
            var query = string.Empty;

            if (table.Contains("Folder")) {
                query = $@"SELECT Name as NodeName, IsDownloaded, IsMasterFolder as NodeIsMasterFolder, PublishedDate as NodePublishedDate FROM {table}
                                        WHERE Id = '{id}'";
            }
            else if (table.Contains("ArticleHtml")) {
                 query = $@"SELECT Name as NodeName, PublishedDate as NodePublishedDate FROM {table}
                                        WHERE Id = '{id}'";
            }
            else {
                 query = $@"SELECT Name as NodeName FROM {table}
                                        WHERE Id = '{id}'";
            }

            return await baseRepoAsync.GetQueryAsync<Structure>(query);
        }

        public ArticleHtml GetArticleHtml(string articleId)
        {
            var query = $"SELECT * FROM ArticleHtml WHERE Id = '{articleId}'";
            // Returns the full row, or null when no article has this id.
            return baseRepo.GetQuery<ArticleHtml>(query).FirstOrDefault();
        }
        public async Task<ArticleHtml> GetArticleTitleAndShareLinkAsync(string articleId)
        {
            // Only Name and WebLink are filled in.
            var query = $"SELECT Name, WebLink FROM ArticleHtml WHERE Id = '{articleId}'";
            return (await baseRepoAsync.GetQueryAsync<ArticleHtml>(query)).FirstOrDefault();
        }

        /// <summary>
        /// Builds (folder id, timestamp) pairs for downloaded folders directly under the
        /// publication roots. With multiple publications the parents are all Structure rows that
        /// have no parent; otherwise the parent is the lowercased RootParentId resource. Returns
        /// null, not an empty list, when no folder matches. TagBased folders report their newest
        /// article's UpdatedDate, falling back to the folder's own UpdatedDate when they have no
        /// articles; every other type reports the folder's UpdatedDate.
        /// </summary>
        public List<KeyValuePair<string, string>> GetFoldersWithTimeStampsByParent()
        {
            var publicationId = (string)Application.Current.Resources["RootParentId"]; // name is nolonger correct
            var query = string.Empty;
            if ((bool)Application.Current.Resources["HasMultiplePublications"]) {
                query = @"SELECT f.Id, f.UpdatedDate, f.ContentPublishingType FROM Folder f 
                INNER JOIN Structure s 
                ON s.NodeId = f.Id
                WHERE s.ParentId IN (SELECT Id FROM Structure WHERE ParentId IS NULL) AND f.IsDownloaded = 1";
            }
            else {
                query = $@"SELECT f.Id, f.UpdatedDate, f.ContentPublishingType FROM Folder f 
                INNER JOIN Structure s 
                ON s.NodeId = f.Id
                WHERE s.ParentId = '{publicationId.ToLower()}' AND f.IsDownloaded = 1";
            }
            var folders = baseRepo.GetQuery<Folder>(query);
            if (folders.Count == 0) {
                return null;
            }

            var list = new List<KeyValuePair<string, string>>();

            foreach (var folder in folders)
            {
                ContentPublishingType cpt;
                // A blank ContentPublishingType counts as IssueBasedTOC; non-blank text that
                // matches no enum member makes Enum.Parse throw.
                if (!string.IsNullOrWhiteSpace(folder.ContentPublishingType))
                {
                    cpt = (ContentPublishingType)Enum.Parse(typeof(ContentPublishingType), folder.ContentPublishingType);
                }
                else
                {
                    cpt = ContentPublishingType.IssueBasedTOC;
                }
                if (cpt == ContentPublishingType.TagBased)
                {
                    var structure = GetLatestUpdatedArticleInFolder(folder.Id);
                    if (structure == null) {
                        list.Add(new KeyValuePair<string, string>(folder.Id, folder.UpdatedDate));
                    }
                    else
                    {
                        list.Add(new KeyValuePair<string, string>(folder.Id, structure.NodePublishedDate));
                    }
                }
                else
                {
                    list.Add(new KeyValuePair<string, string>(folder.Id, folder.UpdatedDate));
                }
            }

            return list;
        }

        public string GetDateForLatestFolderByParent(string publicationId)
        {
            // The publication id is bound to the ? parameter rather than spliced in; folders with
            // a null PublishedDate are excluded, so the first row holds the newest date.
            var query = $@"SELECT f.PublishedDate FROM Folder f
            INNER JOIN Structure s
            ON s.NodeId = f.Id
            WHERE f.PublishedDate Not null AND s.ParentId = ?
            ORDER BY f.PublishedDate DESC";
            // Null when the publication has no dated child folder.
            var folders = baseRepo.GetQuery<Folder>(query, publicationId);
            if (folders == null || folders.Count == 0)
            {
                return null;
            }

            return folders.FirstOrDefault().PublishedDate;
        }

        public Folder GetLatestFolderByParent(string publicationId)
        {
            // Same ordering as above but null dates are not filtered out; only Id, Name and
            // PublishedDate are filled in.
            var query = $@"SELECT f.Id, f.Name, f.PublishedDate FROM Folder f
            INNER JOIN Structure s
            ON s.NodeId = f.Id
            WHERE s.ParentId = ?
            ORDER BY f.PublishedDate DESC";
            var folders = baseRepo.GetQuery<Folder>(query, publicationId);
            if (folders == null || folders.Count == 0)
            {
                return null;
            }

            return folders.FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// False both when the folder is missing and when its IsDownloaded flag is off.
        /// </summary>
        public bool GetFolderIsDownloaded(string folderId)
        {
            var query = "SELECT IsDownloaded FROM Folder WHERE Id = '" + folderId + "'";
            var folder = baseRepo.GetQuery<Folder>(query);
            if (folder.Count == 0)
            {
                return false;
            }
            return folder.FirstOrDefault().IsDownloaded;
        }
        /// <summary>
        /// Empty string when no folder row matches; a folder whose WidgetLayoutId is null returns
        /// null instead.
        /// </summary>
        public string GetWidgetLayoutIdByFolderId(string folderId)
        {
            var query = "SELECT WidgetLayoutId FROM Folder WHERE Id = '" + folderId + "'";
            var layoutIds = baseRepo.GetQuery<Folder>(query);
            if (layoutIds.Count == 0)
            {
                return string.Empty;
            }
            return layoutIds.FirstOrDefault().WidgetLayoutId;
        }

        public async Task<string> GetWidgetLayoutIdByFolderIdAsync(string folderId)
        {
            var query = "SELECT WidgetLayoutId FROM Folder WHERE Id = '" + folderId + "'";
            var layoutIds = await baseRepoAsync.GetQueryAsync<Folder>(query);
            if (layoutIds.Count == 0)
            {
                return string.Empty;
            }
            return layoutIds.FirstOrDefault().WidgetLayoutId;
        }
        /// <summary>
        /// A WidgetLayout row links a layout (ParentId) to one widget and stores that pair's
        /// ContentNodeIds as a single string; empty string when no such pair exists.
        /// </summary>
        public string GetWidgetContentNodeIds(string widgetLayoutId, string widgetId)
        {
            var query = "SELECT ContentNodeIds FROM WidgetLayout WHERE ParentId = '" + widgetLayoutId + "' AND WidgetId = '" + widgetId + "'";
            var ids = baseRepo.GetQuery<WidgetLayout>(query);
            if (ids.Count == 0)
            {
                return string.Empty;
            }
            return ids.FirstOrDefault().ContentNodeIds;
        }

        public async Task<string> GetWidgetContentNodeIdsAsync(string widgetLayoutId, string widgetId)
        {
            var query = "SELECT ContentNodeIds FROM WidgetLayout WHERE ParentId = '" + widgetLayoutId + "' AND WidgetId = '" + widgetId + "'";
            var ids = await baseRepoAsync.GetQueryAsync<WidgetLayout>(query);
            if (ids.Count == 0)
            {
                return string.Empty;
            }
            return ids.FirstOrDefault().ContentNodeIds;
        }
        /// <summary>
        /// Both this and GetWidgetById bind the id to a ? parameter; null when no row matches.
        /// </summary>
        public WidgetLayout GetWidgetLayoutById(string widgetLayoutId)
        {
            var query = "SELECT * FROM WidgetLayout WHERE Id = ?";
            return baseRepo.GetQuery<WidgetLayout>(query, widgetLayoutId).FirstOrDefault();
        }

        public Widget GetWidgetById(string widgetId)
        {
            var query = "SELECT * FROM Widget WHERE Id = ?";
            return baseRepo.GetQuery<Widget>(query, widgetId).FirstOrDefault();
        }

        /// <summary>
        /// Returns the node id of the first child
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public string GetFirstChild(string parentId)
        {
            var query = "SELECT NodeId FROM Structure WHERE ParentId = '" + parentId + "' ORDER BY Id LIMIT 1";
            var nodeId = baseRepo.GetQuery<Structure>(query);
            if (nodeId.Count > 0)
            {
                return nodeId.FirstOrDefault().NodeId;
            }
            return "-1";
        }

        /// <summary>
        /// Returns the nodeId of the most recent published article in the parent folder
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public string GetChildIdWithMostRecentDate(string parentId)
        {
            var query = $@"SELECT s.NodeId FROM Structure s 
                           INNER JOIN ArticleHtml a ON s.NodeId = a.Id 
                           WHERE s.ParentId = '{parentId}' 
                           ORDER BY a.PublishedDate DESC LIMIT 1";
            var nodeId = baseRepo.GetQuery<Structure>(query);
            if (nodeId.Count > 0)
            {
                return nodeId.FirstOrDefault().NodeId;
            }
            return "-1";
        }

        /// <summary>
        /// The inner join with Folder keeps only folder children; the synchronous GetMenuItems runs
        /// the identical query.
        /// </summary>
        public async Task<List<Structure>> GetMenuItemsAsync(string parentId)
        {
            var query = $@"SELECT s.NodeId as NodeId, f.Name as NodeName FROM Structure s
                                        INNER JOIN Folder f
                                            ON s.NodeId = f.Id
                                        WHERE ParentId = '{parentId}'";
            return await baseRepoAsync.GetQueryAsync<Structure>(query);
        }

        public List<Structure> GetMenuItems(string parentId)
        {
            var query = $@"SELECT s.NodeId as NodeId, f.Name as NodeName FROM Structure s
                                        INNER JOIN Folder f
                                            ON s.NodeId = f.Id
                                        WHERE ParentId = '{parentId}'";
            return baseRepo.GetQuery<Structure>(query);
        }

        /// <summary>
        /// Unlike the menu queries, this covers children from every table; only NodeId and
        /// TableName are filled in.
        /// </summary>
        public List<Structure> GetChildrenNodeIdAndTableName(string parentId)
        {
            var query = $@"SELECT s.NodeId, s.TableName FROM Structure s WHERE ParentId = '{parentId}'";
            return baseRepo.GetQuery<Structure>(query);
        }

        public async Task<List<Structure>> GetChildrenNodeIdAndTableNameAsync(string parentId)
        {
            var query = $@"SELECT s.NodeId, s.TableName FROM Structure s WHERE ParentId = '{parentId}'";
            return await baseRepoAsync.GetQueryAsync<Structure>(query);
        }

        /// <summary>
        /// tableName is spliced in as the table to join, so it must be a real table that has Name
        /// and Id columns. A row in that table with no Structure node is not found, and the result
        /// is then an empty string.
        /// </summary>
        public string GetNodeNameByIdAndTableName(string nodeId, string tableName) {
            var query = string.Format($@"SELECT x.Name as NodeName FROM Structure s INNER JOIN " + tableName +
                                     " x ON s.NodeId = x.Id WHERE x.Id = '" + nodeId + "'");
            var nodeList = baseRepo.GetQuery<Structure>(query);
            if (nodeList != null && nodeList.Count > 0) {
                return nodeList.First().NodeName;
            }
            return string.Empty;
        }

        public string GetNodeGroupByIdAndTableName(string nodeId, string tableName)
        {
            // Group is bracketed as a keyword and read into Structure.Group; empty string when not
            // found.
            var query = string.Format($@"SELECT x.[Group] FROM Structure s INNER JOIN " + tableName +
                                     " x ON s.NodeId = x.Id WHERE x.Id = '" + nodeId + "'");
            var nodeList = baseRepo.GetQuery<Structure>(query);
            if (nodeList != null && nodeList.Count > 0)
            {
                return nodeList.First().Group;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false both when the node is not found and when it is not a master folder.
        /// </summary>
        public bool GetNodeIsMasterFolderByIdAndTableName(string nodeId, string tableName) {
            var query = string.Format($@"SELECT x.IsMasterFolder as NodeIsMasterFolder FROM Structure s INNER JOIN " + tableName +
                                     " x ON s.NodeId = x.Id WHERE x.Id = '" + nodeId + "'");
            var nodeList = baseRepo.GetQuery<Structure>(query);
            return nodeList != null && nodeList.Count > 0 && nodeList.First().NodeIsMasterFolder;
        }

        /// <summary>
        /// When the node is not found this returns the default DateTime (year 1) formatted with the
        /// current culture, not null or empty.
        /// </summary>
        public string GetPublishedDateByIdAndTableName(string nodeId, string tableName) {
            var query = string.Format($@"SELECT x.PublishedDate as NodePublishedDate FROM Structure s INNER JOIN " + tableName +
                                     " x ON s.NodeId = x.Id WHERE x.Id = '" + nodeId + "'");
            var nodeList = baseRepo.GetQuery<Structure>(query);
            if (nodeList != null && nodeList.Count > 0) {
                return nodeList.First()?.NodePublishedDate;
            }
            return new DateTime().ToString();
        }

        /// <summary>
        /// Never returns null: a missing node yields a new Structure whose fields are all defaults.
        /// </summary>
        public Structure GetNodeNameAndPublishedDateByIdAndTableName(string nodeId, string tableName) {
            var query = string.Format($@"SELECT x.Name as NodeName, x.PublishedDate as NodePublishedDate FROM Structure s INNER JOIN " + tableName +
                                     " x ON s.NodeId = x.Id WHERE x.Id = '" + nodeId + "'");
            var nodeList = baseRepo.GetQuery<Structure>(query);
            if (nodeList != null && nodeList.Count > 0) {
                return nodeList.First();
            }
            return new Structure();
        }

        public List<Structure> GetMenuChildItems(string parentId)
        {
            // Only ArticleHtml children are returned, and names containing "ad |" are skipped;
            // LIKE ignores ASCII case, so "Ad |" is skipped too.
            var query = $@"SELECT s.NodeId as NodeId, a.Name as NodeName, a.PublishedDate as NodePublishedDate FROM Structure s
                                        INNER JOIN ArticleHtml a
                                            ON s.NodeId = a.Id
                                        WHERE s.ParentId = '{parentId}' AND s.TableName = 'ArticleHtml' AND a.Name NOT LIKE '%ad |%'";
            return baseRepo.GetQuery<Structure>(query);
        }

        /// <summary>
        /// True when any Folder row has this exact id.
        /// </summary>
        public bool IsFolder(string id) {
            var query = "SELECT * FROM Folder WHERE Id = '" + id + "'";
            var folders = baseRepo.GetQuery<Folder>(query);
            if (folders != null && folders.Count() > 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same lowercased IN list as GetArticleHtmls; the async overload below builds the
        /// identical query.
        /// </summary>
        public List<Folder> GetFolders(List<string> nodeIds) {
            var query = "SELECT * FROM Folder WHERE Id IN ( "
                + string.Join(",", nodeIds.Select(n => "'" + n.ToLower() + "'")) + " )";
            return baseRepo.GetQuery<Folder>(query);
        }
        public async Task<List<Folder>> GetFoldersAsync(List<string> nodeIds)
        {
            var query = "SELECT * FROM Folder WHERE Id IN ( "
                + string.Join(",", nodeIds.Select(n => "'" + n.ToLower() + "'")) + " )";
            return await baseRepoAsync.GetQueryAsync<Folder>(query);
        }
        /// <summary>
        /// The subquery is used as a single value; if the node has several Structure rows SQLite
        /// takes the first one it returns. Empty string when the parent is not a Folder.
        /// </summary>
        public string GetParentFolderNameForNodeId(string id) {
            var query = $@"SELECT f.Name FROM Folder f
                        WHERE Id = (SELECT s.ParentId FROM Structure s
                        WHERE s.NodeId = '{id}')";
            var folder = baseRepo.GetQuery<Folder>(query).FirstOrDefault();
            if (folder != null) {
                return folder.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns only the parent folder's Id, or an empty string when there is none.
        /// </summary>
        public async Task<string> GetParentFolderIdForNodeIdAsync(string id)
        {
            var query = $@"SELECT f.Id FROM Folder f
                        WHERE Id = (SELECT s.ParentId FROM Structure s
                        WHERE s.NodeId = '{id}')";
            var folder = await baseRepoAsync.GetQueryAsync<Folder>(query);
            if (folder != null && folder.Count > 0)
            {
                return folder.FirstOrDefault().Id;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the whole parent Folder row, or null when the node's parent is not a Folder.
        /// </summary>
        public Folder GetParentFolderForNodeId(string carouselNodeId) {
            var query = $@"SELECT * FROM Folder f
                        WHERE Id = (SELECT s.ParentId FROM Structure s
                        WHERE s.NodeId = '{carouselNodeId}')";
            return baseRepo.GetQuery<Folder>(query).FirstOrDefault();
        }

        /// <summary>
        /// Climbs one Structure level per call until a master folder is found. Example: article A
        /// sits in non-master F1, which sits in master F2; two queries run and F2 is returned. Null
        /// as soon as a parent is not a Folder row.
        /// </summary>
        public Folder GetParentMasterFolderForNodeId(string carouselNodeId) {
            var query = $@"SELECT * FROM Folder f
                        WHERE Id = (SELECT s.ParentId FROM Structure s
                        WHERE s.NodeId = '{carouselNodeId}')";
            var folder = baseRepo.GetQuery<Folder>(query);

            if (folder.FirstOrDefault() == null) {
                return null;
            }

            if (folder.FirstOrDefault().IsMasterFolder) {
                return folder.FirstOrDefault();
            }

            return GetParentMasterFolderForNodeId(folder.FirstOrDefault().Id);
        }

        /// <summary>
        /// Async twin of GetParentMasterFolderForNodeId with the same climb and the same null
        /// result.
        /// </summary>
        public async Task<Folder> GetParentMasterFolderForNodeIdAsync(string carouselNodeId)
        {
            var query = $@"SELECT * FROM Folder f
                        WHERE Id = (SELECT s.ParentId FROM Structure s
                        WHERE s.NodeId = '{carouselNodeId}')";
            var folder = await baseRepoAsync.GetQueryAsync<Folder>(query);

            if (folder.FirstOrDefault() == null)
            {
                return null;
            }

            if (folder.FirstOrDefault().IsMasterFolder)
            {
                return folder.FirstOrDefault();
            }

            return await GetParentMasterFolderForNodeIdAsync(folder.FirstOrDefault().Id);
        }

        /// <summary>
        /// Returns the repository task directly without awaiting; only Id, Name and PublishedDate
        /// of downloaded IssueBased master folders are filled in.
        /// </summary>
        public Task<List<Folder>> GetDownloadedMasterFoldersAsync() {
            var query = $@"SELECT Id, Name, PublishedDate FROM Folder 
                        WHERE ContentPublishingType = 'IssueBased' AND IsMasterFolder = 1 AND IsDownloaded = 1";
            return baseRepoAsync.GetQueryAsync<Folder>(query);
        }

        /// <summary>
        /// A null result list, no rows or a null ContentPublishingType all give None; stored text
        /// that matches no enum member makes Enum.Parse throw.
        /// </summary>
        public async Task<ContentPublishingType> GetFolderPublishingType(string issueId) {
            var query = $@"SELECT * FROM Folder WHERE Id = '{issueId}'";
             var result = await baseRepoAsync.GetQueryAsync<Folder>(query);
            if (result == null) {
                return ContentPublishingType.None;
            }

            var cptString = result.FirstOrDefault()?.ContentPublishingType;
            if (cptString != null) {
                return (ContentPublishingType)Enum.Parse(typeof(ContentPublishingType), cptString);
            }

            return ContentPublishingType.None;
        }

        /// <summary>
        /// referenceIds is a space-separated list turned into an IN list, e.g. "r1 r2" becomes IN
        /// ('r1','r2'). Rows with an already-seen ReferenceId are dropped, keeping the first. Each
        /// output line keeps only the digits of the ReferenceId: ReferenceId "ref12" with Text
        /// "Foo" becomes "12. Foo". An empty list comes back when nothing matches.
        /// </summary>
        public async Task<List<string>> GetReferenceContentByArticleIdAndReferenceId(string articleId, string referenceIds)
        {
            var referenceIdArray = referenceIds.Split(' ');
            var joinedReferenceIds = string.Join("','", referenceIdArray);
            var query = $"SELECT ReferenceId, Text FROM ContentReferences WHERE ParentId = '{articleId}' AND ReferenceId IN ('{joinedReferenceIds}')";
            var result = await baseRepoAsync.GetQueryAsync<Models.Content.ContentReference>(query);
            if (result.Count > 0) {
                // remove duplicates
                var contentRefList = new List<Models.Content.ContentReference>();
                foreach (var item in result) {
                    if (!contentRefList.Any(x => x.ReferenceId == item.ReferenceId)) {
                        contentRefList.Add(item);
                    }
                }
                return contentRefList.Select(x => Regex.Replace(x.ReferenceId, @"[^\d]", "") + ". " + x.Text).ToList();
            }
            return new List<string>();
        }

        public Widget GetWidgetsContainerForLayout(string widgetLayoutId)
        {
            // Joins through the layout row's own Id, giving the widget attached to the layout
            // itself; GetWidgetsForLayout instead joins on ParentId to get the widgets placed
            // inside it.
            var query = $@"SELECT w.Id, w.Name, w.StyleProperties, w.ClassName FROM Widget w
                                        INNER JOIN WidgetLayout wl
                                            ON wl.WidgetId = w.Id
                                        WHERE wl.Id = '{widgetLayoutId}'";
            return baseRepo.GetQuery<Widget>(query).FirstOrDefault();
        }

        public async Task<Widget> GetWidgetsContainerForLayoutAsync(string widgetLayoutId)
        {
            var query = $@"SELECT w.Id, w.Name, w.StyleProperties, w.ClassName FROM Widget w
                                        INNER JOIN WidgetLayout wl
                                            ON wl.WidgetId = w.Id
                                        WHERE wl.Id = '{widgetLayoutId}'";
            return (await baseRepoAsync.GetQueryAsync<Widget>(query)).FirstOrDefault();
        }

        public List<Widget> GetWidgetsForLayout(string widgetLayoutId)
        {
            // This synchronous version also selects DataQuery; GetWidgetsForLayoutAsync leaves
            // DataQuery unset.
            var query = $@"SELECT w.Id, w.Name, w.StyleProperties, w.ClassName, w.DataQuery FROM Widget w
                                        INNER JOIN WidgetLayout wl
                                            ON wl.WidgetId = w.Id
                                        WHERE wl.ParentId = '{widgetLayoutId}'";
            return baseRepo.GetQuery<Widget>(query);
        }

        /// <summary>
        /// The ids are quoted and joined into an IN list as given, without the lowercasing
        /// GetFolders applies; only Id and PublishedDate are filled in.
        /// </summary>
        public async Task<List<Folder>> GetFolderDates(List<string> rootNodeIdsRaw) {
            var nodeIds = string.Join("','", rootNodeIdsRaw);
            var query = $"SELECT Id, PublishedDate FROM Folder WHERE Id IN ('{nodeIds}')";
            return await baseRepoAsync.GetQueryAsync<Folder>(query);
        }

        public async Task<List<Widget>> GetWidgetsForLayoutAsync(string widgetLayoutId)
        {
            var query = $@"SELECT w.Id, w.Name, w.StyleProperties, w.ClassName FROM Widget w
                                        INNER JOIN WidgetLayout wl
                                            ON wl.WidgetId = w.Id
                                        WHERE wl.ParentId = '{widgetLayoutId}'";
            return await baseRepoAsync.GetQueryAsync<Widget>(query);
        }

        public WidgetLayout GetWidgetsLayout(string widgetLayoutId)
        {
            // Null when no layout has this id; the async version below behaves the same.
            var query = $@"SELECT * FROM WidgetLayout wl
                                        WHERE wl.Id = '{widgetLayoutId}'";
            var results = baseRepo.GetQuery<WidgetLayout>(query);
            if (results.Count == 0)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        public async Task<WidgetLayout> GetWidgetsLayoutAsync(string widgetLayoutId)
        {
            var query = $@"SELECT * FROM WidgetLayout wl
                                        WHERE wl.Id = '{widgetLayoutId}'";
            var results = await baseRepoAsync.GetQueryAsync<WidgetLayout>(query);
            if (results.Count == 0)
            {
                return null;
            }
            return results.FirstOrDefault();
        }

        #region IMAGES
        public Image GetImageById(string imageId) {
            // Appending "" turns a null id into empty text before it goes into the literal; only
            // Location and Caption are filled in.
            string s = $"SELECT Location, Caption FROM Image WHERE Id = '{imageId + ""}'";
            return baseRepo.GetQuery<Image>(string.Format(s)).FirstOrDefault();
        }

        public Image GetImageLocationById(string imageId)
        {
            // Only Location is read; null when no image matches.
            string s = $"SELECT Location FROM Image WHERE Id = '{imageId + ""}'";
            var image = baseRepo.GetQuery<Image>(string.Format(s));
            if (image != null && image.Count > 0) {
                return image.FirstOrDefault();
            }
            return null;
        }

        public string GetFirstArticleImageId(string articleId) {
            // With no ORDER BY, the image returned is whichever matching row SQLite yields first;
            // empty string when the article has none.
            var query = $"SELECT Id FROM Image WHERE ParentId = '{articleId}' LIMIT 1";
            var image = baseRepo.GetQuery<Image>(query);
            if (image != null && image.Count > 0) {
                return image.First().Id;
            }
            return string.Empty;
        }

        public async Task<List<Image>> GetArticleImagesAsync(string articleId)
        {
            // Images are ordered by Id; a null result becomes an empty list so callers can iterate
            // without a null check.
            var query = $"SELECT Id, Location FROM Image WHERE ParentId = '{articleId}' ORDER BY Id";
            var imageList = baseRepo.GetQuery<Image>(query);
            if (imageList == null) {
                return new List<Image>();
            }
            return imageList;
        }

        /// <summary>
        /// Takes the newest article child of id by PublishedDate and returns its ImageId; when that
        /// is blank, falls back to the first Image row whose ParentId is that article. Empty string
        /// when id has no article child.
        /// </summary>
        public string GetCoverImageIdForContinuousPublishing(string id)
        {
            var query = $"SELECT a.Id, a.ImageId FROM Structure s INNER JOIN ArticleHtml a ON s.NodeId = a.Id WHERE s.ParentId = '{id}' ORDER BY a.PublishedDate DESC LIMIT 1";
            var list = baseRepo.GetQuery<ArticleHtml>(query);
            if (list.Count > 0)
            {
                var imageId = list.FirstOrDefault().ImageId;
                if (string.IsNullOrWhiteSpace(imageId)) {
                    return GetFirstArticleImageId(list.FirstOrDefault().Id);
                }

                return imageId;
            }
            return string.Empty;
        }

        /// <summary>
        /// Both overloads pass the object to DeleteValueAsync and return its int result; this one
        /// takes an ArticleHtml.
        /// </summary>
        public async Task<int> DeleteImageAsync(ArticleHtml image) {
            return await baseRepoAsync.DeleteValueAsync(image);
        }
        public async Task<int> DeleteImageAsync(Image image) {
            return await baseRepoAsync.DeleteValueAsync(image);
        }
        #endregion
        #region SETTINGS
        /// <summary>
        /// Settings may hold several RootNodeId rows (GetMultipleRootNodeIdsAsync reads them all);
        /// this returns whichever comes first, or an empty string.
        /// </summary>
        public string GetRootNodeId()
        {
            string query = $"SELECT Value FROM Settings WHERE Key = 'RootNodeId'";
            var settings = baseRepo.GetQuery<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return string.Empty;
            }

            return settings.FirstOrDefault().Value;
        }
        
        public async Task<string> GetRootNodeIdAsync()
        {
            string query = $"SELECT Value FROM Settings WHERE Key = 'RootNodeId'";
            var settings = await baseRepoAsync.GetQueryAsync<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return string.Empty;
            }

            return settings.FirstOrDefault().Value;
        }

        /// <summary>
        /// Keeps only root ids that match a non-deleted Folder, ordered by that folder's Order
        /// column; GROUP BY already collapses repeated values and Distinct repeats this in memory.
        /// Returns null, not an empty list, when none match.
        /// </summary>
        public async Task<List<string>> GetMultipleRootNodeIdsAsync() {
            var query = $@"SELECT s.Value FROM Settings s 
                                        INNER JOIN Folder f
                                            ON s.Value = f.Id
                                        WHERE s.Key = 'RootNodeId' AND f.Deleted = 0
                                        GROUP BY s.Value
                                        ORDER BY f.[Order]";
            var settings = await baseRepoAsync.GetQueryAsync<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return null;
            }

            return settings.Select(x => x.Value).Distinct().ToList();
        }

        /// <summary>
        /// Empty string when no TextSize row exists.
        /// </summary>
        public string GetTextSizePreset()
        {
            string query = $"SELECT Value FROM Settings WHERE Key = 'TextSize'";
            var settings = baseRepo.GetQuery<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return string.Empty;
            }

            return settings.FirstOrDefault().Value;
        }

        /// <summary>
        /// async void: callers cannot await this or see its errors. The delete is awaited; then a
        /// one-shot timer fires after 100 ms (returning false stops it repeating) and starts the
        /// insert without awaiting it. A GetTextSizePreset call in that gap gets an empty string.
        /// </summary>
        public async void SetTextSizePreset(string size)
        {
            // NOTE: Doing this out of concern we could be setting too many commands at once 
            var query1 = "DELETE FROM Settings WHERE [Key] = 'TextSize'";
            await ExecuteSQLCommandAsync(query1);
            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 100), () =>
            {
                var query = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('TextSize', '" + size + "')";
                var result =  ExecuteSQLCommandAsync(query);
                return false;
            });
        }

        /// <summary>
        /// Returns only the first row for the key; GetAllSettingsForKeyAsync returns every row.
        /// </summary>
        public Settings GetSettingsForKey(string key) {
            string query = $"SELECT * FROM Settings a WHERE a.Key = '{key}'";
            return baseRepo.GetQuery<Settings>(query).FirstOrDefault();
        }

        public async Task<List<Settings>> GetAllSettingsForKeyAsync(string key)
        {
            string query = $"SELECT * FROM Settings a WHERE a.Key = '{key}'";
            return await baseRepoAsync.GetQueryAsync<Settings>(query);
        }

        /// <summary>
        /// Removes every UserActionOpenApp row; SQLite treats the unbracketed column name key the
        /// same as [Key].
        /// </summary>
        public bool ClearAppRateTrack() {
            string query = "DELETE FROM Settings WHERE key = 'UserActionOpenApp'";
            return baseRepo.ExecuteScalarCommand(query);
        }

        /// <summary>
        /// A plain INSERT: where the INSERT OR REPLACE calls elsewhere replace a conflicting row,
        /// this one fails on a unique-constraint conflict instead.
        /// </summary>
        public async Task SetSettingsKeyAndValue(string key, string value) {
            string query = "INSERT INTO Settings ([Key], [Value]) VALUES('" + EscapeSql(key) + "', '" + EscapeSql(value) + "')";
            await ExecuteSQLCommandAsync(query);
        }

        /// <summary>
        /// True only when the stored value is exactly "1"; a missing row or any other value gives
        /// false.
        /// </summary>
        public bool HasForcedUserContentDownloadOnInitialStart() {
            var setting = GetSettingsForKey("hasForcedInitialCPDDataDownload");
            if (setting != null) {
                if (setting.Value == "1") {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// async void like SetTextSizePreset, so callers cannot wait for the write; the flag is
        /// stored as the text "1" or "0".
        /// </summary>
        public async void SetHasForcedUserContentDownloadOnInitialStart(bool didForceCPDDataDownload) {
            var didForceCPDDataDownloadVal = "0";
            if (didForceCPDDataDownload) {
                didForceCPDDataDownloadVal = "1";
            }
            string query = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('hasForcedInitialCPDDataDownload', '" + didForceCPDDataDownloadVal + "')";
            await ExecuteSQLCommandAsync(query);
        }

        #endregion

        #region USERCONTENT

        public List<UserContent> GetUserContentForUserId(string userId)
        {
            // Rows with Deleted = 1 are left out.
            string query = "SELECT * FROM UserContent a WHERE a.UserId = '" + userId + "' AND Deleted = 0";
            return baseRepo.GetQuery<UserContent>(query);
        }

        public string GetUserContentTimeStampForUserId(string userId) {
            // Deleted rows are included here. UpdateDate is ordered as text, which matches time
            // order for the "yyyy-MM-dd HH:mm:ss.fffffff" stamps this class writes.
            string query = "SELECT UpdateDate FROM UserContent x WHERE x.UserId = '" + userId + "' ORDER BY UpdateDate DESC LIMIT 1";
            return baseRepo.GetQuery<UserContent>(query).FirstOrDefault()?.UpdateDate;
        }

        /// <summary>
        /// Stamps only the user's most recently updated row with the current UTC time, seven
        /// fractional digits; async void, so the caller cannot await it.
        /// </summary>
        public async void UpdateUserContentTimeStamp(string userId) {
            string query = "UPDATE UserContent SET UpdateDate = '" +  DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff") + "' WHERE Id = (SELECT Id FROM UserContent WHERE UserId = '" + userId + "' ORDER BY UpdateDate DESC LIMIT 1)";
            await baseRepoAsync.ExecuteScalarCommand(query);
        }

        public UserContent GetUserContentOfTypeForArticleId(string articleId, FormType formType)
        {
            // Each call runs an extra query through GetCurrentUserId to restrict the match to the
            // current user.
            string query = "SELECT * FROM UserContent a WHERE a.ArticleId = '" + articleId + "' AND  a.ContentType = '" + formType.ToString() + "' AND a.UserId = '" + GetCurrentUserId() + "' AND Deleted = 0";
            return baseRepo.GetQuery<UserContent>(query).FirstOrDefault();
        }

        public UserContent GetUserContentForId(string userContentId)
        {
            string query = "SELECT * FROM UserContent a WHERE a.Id = '" + userContentId + "'";
            return baseRepo.GetQuery<UserContent>(query).FirstOrDefault();
        }
        /// <summary>
        /// sets a content item to deleted mode, so it won't show up in user content list, but will be sent to the Web Api during sync
        /// </summary>
        /// <param name="userContentId"></param>
        /// <returns></returns>
        public bool MarkDeletedUserContent(string userContentId)
        {
            // The flag and the timestamp are two separate statements with no transaction; the
            // returned result reflects only the first update.
            string query = "UPDATE UserContent SET Deleted = 1 WHERE Id = '" + userContentId + "'";
            var result = baseRepo.ExecuteScalarCommand(query);

            string query2 = "UPDATE UserContent SET UpdateDate = '" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff") + "' WHERE Id = '" + userContentId + "'";
            baseRepo.ExecuteScalarCommand(query2);
            return result;
        }

        public List<UserContent> GetUserContentForArticleId(string articleId, string userId)
        {
            // Restricted to one article and one user, excluding soft-deleted rows.
            string query = "SELECT * FROM UserContent a WHERE a.ArticleId = '" + articleId + "' and a.UserId = '" + userId + "' AND Deleted = 0";
            return baseRepo.GetQuery<UserContent>(query);
        }

        /// <summary>
        /// Returns a list of user content objects with a content Type that == formTypes
        /// </summary>
        /// <param name="formType"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<List<UserContent>> GetUserContentOfType(string formType, string userId)
        {
            // Newest first by UpdateDate; soft-deleted rows are excluded.
            string query = "SELECT * FROM UserContent a WHERE a.ContentType = '" + formType + "' AND a.UserId = '" + userId + "' AND Deleted = 0 ORDER BY UpdateDate DESC";
            return await baseRepoAsync.GetQueryAsync<UserContent>(query);
        }

        /// <summary>
        /// Returns a list of ALL UserContent objects
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<List<UserContent>> GetUserContentOfAllTypes(string userId) {
            string query = $"SELECT * FROM UserContent a WHERE a.UserId = '{userId}' AND Deleted = 0 ORDER BY UpdateDate DESC";
            return await baseRepoAsync.GetQueryAsync<UserContent>(query);
        }

        /// <summary>
        /// As part of login process, anything that a user has created without being logged in will 
        /// be associated with them specifically
        /// </summary>
        /// <returns></returns>
        public async Task<List<UserContent>> GetAllUnsyncedNewUserContentRecords(string userId)
        {
            // An Id beginning with '-' marks a record created locally and not yet synced;
            // GetDeletedUserContent uses the same test to exclude such rows.
            string query = $"SELECT * FROM UserContent a WHERE a.UserId = '{userId}' AND a.Id LIKE '-%'";
            return await baseRepoAsync.GetQueryAsync<UserContent>(query);
        }

        // Synced records the user deleted: the server has to learn of them.
        public List<UserContent> GetDeletedUserContent(string userId)
        {
            // Opens its own connection through DependencyService and binds userId as a ?
            // parameter; the connection is disposed when the method returns.
            using var connection = DependencyService.Get<ISQLiteService>().GetConnection();
            return connection.Query<UserContent>("SELECT * FROM UserContent WHERE UserId = ? AND Deleted = 1 AND Id NOT LIKE '-%'", userId);
        }

        public async Task<bool> UpdateUserPermissionListAsync(string userId, string permissionList)
        {
            // The permission list is escaped for quotes; the bool comes from
            // ExecuteSQLCommandAsync.
            var query = "UPDATE User SET PermissionList = '" + EscapeSql(permissionList) + "' WHERE Id = '" + userId + "'";
            return await ExecuteSQLCommandAsync(query);
        }

        public void SaveUserContent(UserContent userContent)
        {
            baseRepo.WriteValue(userContent);
        }

        public void DeleteContentForContentId(UserContent content)
        {
            baseRepo.DeleteValue(content);
        }

        /// <summary>
        /// Deletes one row at a time with no transaction; if a delete throws, the rows already
        /// deleted stay deleted.
        /// </summary>
        public void DeleteAllUserContent(List<UserContent> contentList) {
            foreach(var content in contentList)
            {
                baseRepo.DeleteValue(content);
            }
        }
        #endregion
        #region LEARNING
        /// <summary>
        /// Will return a questions object with null or empty answers, which will be filled in when the user press's "Done"
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public McqTest GetTestForArticleId(string articleId)
        {
            // The table is MCQTest; null when the article has no test.
            var query = $"SELECT * FROM MCQTest a WHERE a.ArticleId = '{articleId}'";
            return baseRepo.GetQuery<McqTest>(query).FirstOrDefault();
        }

        public Form GetFormForType(FormType formType)
        {
            // formType.ToString() gives the enum member's name, which must match the stored
            // FormType text exactly.
            string query = "SELECT * FROM Form a WHERE a.FormType = '" + formType.ToString() + "'";
            return baseRepo.GetQuery<Form>(query).FirstOrDefault();
        }

        public string GetFormTypeById(string formId)
        {
            string query = "SELECT x.FormType FROM Form x WHERE x.Id = '" + formId + "'";
            var result = baseRepo.GetQuery<Form>(query);
            if(result != null && result.Count > 0)
            {
                return result.FirstOrDefault().FormType;
            }
            return string.Empty;
        }

        /// <summary>
        /// Despite the parameter name, the id is matched against FormQuestion.Id; empty string when
        /// not found.
        /// </summary>
        public string GetFormQuestionTypeById(string formId)
        {
            string query = "SELECT x.InputType FROM FormQuestion x WHERE x.Id = '" + formId + "'";
            var result = baseRepo.GetQuery<FormQuestion>(query);
            if (result != null && result.Count > 0)
            {
                return result.FirstOrDefault().InputType;
            }
            return string.Empty;
        }

        public string GetFormQuestionTextById(string formId) {
            string query = "SELECT x.QuestionText FROM FormQuestion x WHERE x.Id = '" + formId + "'";
            var result = baseRepo.GetQuery<FormQuestion>(query);
            if (result != null && result.Count > 0) {
                return result.FirstOrDefault().QuestionText;
            }
            return string.Empty;
        }

        public FormQuestion GetQuestionForId(string id)
        {
            // Calling ToString on a string returns it unchanged; a null id throws here.
            string query = "SELECT * FROM FormQuestion a WHERE a.Id = '" + id.ToString() + "'";
            return baseRepo.GetQuery<FormQuestion>(query).FirstOrDefault();
        }

        public string GetFormSelectListOptionsForId(string id)
        {
            string query = "SELECT a.Options FROM FormQuestion a WHERE a.Id = '" + id + "'";
            // Options comes back as stored in one string; empty string when the question is
            // missing.
            var result = baseRepo.GetQuery<FormQuestion>(query);
            if(result != null && result.Count > 0)
            { 
                return result.FirstOrDefault().Options;
            }
            return string.Empty;
        }
        #endregion
        #region USER
        /// <summary>
        /// Three write paths delegate to BaseRepository: WriteValue here, InsertValue and
        /// UpdateValue below.
        /// </summary>
        public void SaveUserInfo(AppUser user)
        {
            baseRepo.WriteValue(user);
        }

        public void InsertUserInfo(AppUser user)
        {
            baseRepo.InsertValue(user);
        }

        public void UpdateUserInfo(AppUser user)
        {
            baseRepo.UpdateValue(user);
        }

        public AppUser GetUserForUserId(string userId)
        {
            var query = $"SELECT * FROM User a WHERE a.Id = '{userId}'";
            // A null result gives null, and an empty result also gives null through
            // FirstOrDefault.
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        public AppUser GetCurrentUser()
        {
            // If several rows carry IsCurrentUser = '1', the first returned wins; the async
            // version below uses the same query.
            var query = "SELECT * FROM User a WHERE a.IsCurrentUser = '1'";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        public AppUser GetInAppPurchaseUser(string inAppPurchaseToken) {
            // Looks the user up by the stored UserToken rather than by Id.
            var query = $"SELECT * FROM User u WHERE u.UserToken = '{inAppPurchaseToken}'";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        public async Task<AppUser> GetCurrentUserAsync()
        {
            var query = "SELECT * FROM User a WHERE a.IsCurrentUser = '1'";
            var result = await baseRepoAsync.GetQueryAsync<AppUser>(query);
            if (result == null) {
                return null;
            }
            return result.FirstOrDefault();
        }

        public async Task<AppUser> GetIsAuthorizedCurrentUserAsync() {
           // Only IsAuthorized is selected, so every other field of the returned AppUser is at its
           // default.
           var query = "SELECT IsAuthorized FROM User a WHERE a.IsCurrentUser = '1'";
           var result = await baseRepoAsync.GetQueryAsync<AppUser>(query);
           if (result == null) {
               return null;
           }
           return result.FirstOrDefault();
        }

        public string GetCurrentUserEmail()
        {
            var query = "SELECT * FROM User a WHERE a.IsCurrentUser = '1'";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault()?.UserEmail;
        }

        public string GetCurrentUserId()
        {
            // Null both when no current user exists and when the query returns null.
            var query = "SELECT Id FROM User a WHERE a.IsCurrentUser = '1'";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault()?.Id;
        }

        public string GetPreviousUserId() {
            // Picks the non-current user with the latest LastAuth among those whose Id is longer
            // than 80 characters.
            var query = "SELECT Id FROM User WHERE IsCurrentUser = 0 AND length(Id) > 80 ORDER BY LastAuth DESC LIMIT 1";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null) {
                return null;
            }
            return result.FirstOrDefault()?.Id;
        }

        public string GetCurrentUserCPDYear()
        {
            var query = "SELECT CPDYear FROM User a WHERE a.IsCurrentUser = '1'";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault()?.CPDYear;
        }

        public string GetCurrentUserActiveCPDYear()
        {
            var query = "SELECT ActiveCPDYear FROM User a WHERE a.IsCurrentUser = '1'";
            var result = baseRepo.GetQuery<AppUser>(query);
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault()?.ActiveCPDYear;
        }

        public bool SetCurrentUserActiveCPDYear(int year)
        {
            // The year is written as quoted text; the bool comes from ExecuteSQLCommand.
            // SetLastSubmittedCPDYear below does the same for CPDYear.
            var query = $"UPDATE User SET ActiveCPDYear = '{year}' WHERE IsCurrentUser = '1'";
            return ExecuteSQLCommand(query);         
        }

        public bool SetLastSubmittedCPDYear(int year) {
            var query = $"UPDATE User SET CPDYear = '{year}' WHERE IsCurrentUser = '1'";
            return ExecuteSQLCommand(query);         
        }

        /// <summary>
        /// Returns the email as re-read from the database after the update; null when the update
        /// reports failure or there is no current user.
        /// </summary>
        public string SaveCurrentUserEmail(string email) {
            string query = $"UPDATE User SET UserEmail = '{EscapeSql(email)}' WHERE IsCurrentUser = '1'";
            if (!ExecuteSQLCommand(query)) {
                return null;
            }
            return GetCurrentUser()?.UserEmail;
        }
        #endregion
        #region VERSIONS
        /// <summary>
        /// Several DataBaseVersion rows may exist; values that are not integers are skipped and the
        /// smallest parsed one wins. Example: "3", "5", "x" gives 3. No rows, or no parseable
        /// value, gives 0.
        /// </summary>
        public int GetCurrentDBVersion()
        {
            string query = $"SELECT Value FROM Settings WHERE Key = 'DataBaseVersion'";
            var settings = baseRepo.GetQuery<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return 0;
            }

            List<int> versions = new List<int>();
            foreach(var setting in settings)
            {
                var version = 0;
                if(int.TryParse(setting.Value, out version))
                {
                    versions.Add(version);
                }
            }

            if(versions.Count > 0)
            {
                return versions.Min();
            }
            return 0;
        }

        /// <summary>
        /// Loads every ArticleHtml row and returns the list's Count; 0 for a null or empty result.
        /// </summary>
        public int CountArticles()
        {
            string query = $"SELECT * FROM ArticleHtml";
            var articles = baseRepo.GetQuery<ArticleHtml>(query);
            if (articles == null || articles.Count == 0)
            {
                return 0;
            }

            return articles.Count;
        }

        #endregion
        #region ERRORLOG
        /// <summary>
        /// Errors are stored in Settings as key/value rows and read back by GetErrorMessage and
        /// GetErrorMessageByKey.
        /// </summary>
        public void LogError(string errorKey, string errorMessage)
        {
            var query = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + EscapeSql(errorKey) + "', '" + EscapeSql(errorMessage) + "')";
            baseRepo.ExecuteScalarCommand(query);
        }

        /// <summary>
        /// Every insert is followed by ClearOldLogs, so the table keeps only the last 14 days. The
        /// stamp is UTC in "yyyy-MM-dd HH:mm:ss.fff", the same leading layout and time zone as
        /// SQLite's datetime('now'), so the text comparison in ClearOldLogs follows time order.
        /// </summary>
        public void LogLocalError(string exceptionMessage, string stackTrace, string appId)
        {
            var query = $@"INSERT INTO ErrorLog (ExceptionMessage, StackTrace, DateStamp, AppId)
                                        VALUES('{EscapeSql(exceptionMessage)}', '{EscapeSql(stackTrace)}', '{DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")}', '{EscapeSql(appId)}')";
            baseRepo.ExecuteScalarCommand(query);
            ClearOldLogs();
        }

        public void ClearOldLogs()
        {
            // SQLite's datetime('now', '-14 days') is UTC, giving the cutoff as "YYYY-MM-DD
            // HH:MM:SS" text; stamps compare as strings against it.
            string cleanOldQuery = "DELETE FROM ErrorLog WHERE DateStamp < datetime('now', '-14 days')";
            baseRepo.ExecuteScalarCommand(cleanOldQuery);
        }

        /// <summary>
        /// Returns the literal "no error" rather than null or empty when no UpdateError row exists.
        /// </summary>
        public string GetErrorMessage()
        {
            string query = $"SELECT Value FROM Settings WHERE Key = 'UpdateError'";
            var settings = baseRepo.GetQuery<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return "no error";
            }

            return settings.FirstOrDefault().Value;
        }

        /// <summary>
        /// With several rows each value is prefixed by a newline, so the text begins with one:
        /// values "a" and "b" give "\na\nb". A single row is returned as is; no row gives "no
        /// error".
        /// </summary>
        public string GetErrorMessageByKey(string errorKey)
        {
            string query = $"SELECT Value FROM Settings WHERE Key = '" + errorKey + "'";
            var settings = baseRepo.GetQuery<Settings>(query);
            if (settings == null || settings.Count == 0)
            {
                return "no error";
            }

            if(settings.Count > 1)
            {
                var errorStr = string.Empty;
                foreach(var set in settings)
                {
                    errorStr += "\n" + set.Value;
                }

                return errorStr;
            }
            return settings.FirstOrDefault().Value;
        }
        /// <summary>
        /// Returns every ErrorLog row in the order SQLite yields them.
        /// </summary>
        public async Task<List<ErrorLogModel>> GetLocalErrorLogAsync()
        {
            string query = $"SELECT * FROM ErrorLog";
            return await baseRepoAsync.GetQueryAsync<ErrorLogModel>(query);
        }
        #endregion
    }
}

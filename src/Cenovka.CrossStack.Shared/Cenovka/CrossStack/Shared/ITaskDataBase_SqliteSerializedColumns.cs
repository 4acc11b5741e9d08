/*
 * Declares the same task reference as a string for Sqlite-serialized storage.
 */
namespace Cenovka.CrossStack.Shared
{
	public interface ITaskDataBase_SqliteSerializedColumns
    {
		#region ForeignKey Ids
		string CF_CreatedByAuditorAppTaskGuid { get; set; }
		#endregion
	}
}

/*
 * Declares the creating auditor-app task reference as a nullable Guid.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
	public interface ITaskDataBase_NativeColumns
    {
		#region ForeignKey Ids
		Guid? CF_CreatedByAuditorAppTaskGuid { get; set; }
		#endregion
	}
}

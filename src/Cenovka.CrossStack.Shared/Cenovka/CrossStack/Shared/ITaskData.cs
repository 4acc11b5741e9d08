namespace Cenovka.CrossStack.Shared;

/// <summary>
/// The collected values of a task: the scalar fields and the promo values.
/// </summary>
public interface ITaskData : ITaskCF_ScalarData, ITaskCF_PromoValuesData
{
}

/*
 * A single nullable flag, inherited by ICollectableSetServerAndClientSharedConfiguration.
 */
namespace Cenovka.CrossStack.Shared;

public interface IRequirePictureAlways
{
    public bool? RequirePictureAlways { get; set; }
}

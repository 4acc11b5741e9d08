/*
 * Response levels from doing nothing, through confirmation with or without a picture, up to
 * refusing the save.
 */
namespace Cenovka.CrossStack.Shared;

public enum ConfirmationAction
{
    None = 0,

    Confirmation = 5,

    ConfirmationAndPicture = 10,

    NotAllowToSave = 15
}

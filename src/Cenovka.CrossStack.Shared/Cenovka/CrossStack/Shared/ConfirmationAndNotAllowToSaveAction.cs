/*
 * The same numbers as ConfirmationAction for None, Confirmation and NotAllowToSave, without the
 * picture option.
 */
namespace Cenovka.CrossStack.Shared;

public enum ConfirmationAndNotAllowToSaveAction
{
    None = 0,

    Confirmation = 5,

    NotAllowToSave = 15
}

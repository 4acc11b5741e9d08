using System;
using Cenovka.Utilities;
using Cenovka.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZenbeFen.Views;

namespace Cenovka.Views.Collectables;

/// <summary>
/// Custom pictures of the task: take one more, or delete the last one after a confirmation shown
/// on the task page.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectCustomImages : StackLayout
{
    private readonly TaskPage _taskPage;
    private TaskViewModel VM => BindingContext as TaskViewModel;

    public CollectCustomImages(TaskPage taskPage)
    {
        _taskPage = taskPage;
        InitializeComponent();
    }

    private async void DeleteLastPictureButton_OnClicked(object? sender, EventArgs e)
    {
        var title = Translator.GetText("ConfirmDeletion");
        var message = Translator.GetText("SureDeleteLastpicture");
        var yesText = Translator.GetText("Yes");
        var noText = Translator.GetText("No");
        if (await _taskPage.DisplayAlert(title, message, yesText, noText))
        {
            await VM.DeleteLastPictureCommand.ExecuteAsync(null);
        }
    }
}

/*
 * Defines a StackLayout view whose children come from paired XAML markup, built when constructed.
 */
using Cenovka.ViewModels;
using ZenbeFen;
using ZenbeFen.Services;
using Microsoft.Maui.Controls;

using dalvetec.xapps;


namespace Cenovka.Views.Collectables;

public partial class CollectPresence : StackLayout
{
	public CollectPresence()
	{
		InitializeComponent();
	}
}

/*
 * Extends a WPF ComboBox so that a selection change runs a bound ICommand with the selected item's
 * data as parameter, and IsEnabled follows that command's CanExecute. Setting Command moves the
 * CanExecuteChanged subscription from the old command to the new one. On load and when ItemsSource
 * changes, the SortDescriptions list is copied onto the source's default collection view. An
 * observable source's CollectionChanged resizes the popup from the first item's measured height.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Avail.UI.Controls
{
	/// <summary>
	/// Adds a Command property and a CommandParameter property
	/// </summary>
	public class CommandComboBox : ComboBox, ICommandSource
	{

		/// <summary>
		/// Registered under the name "Command", which the Command property wraps; CommandChanged
		/// rewires the CanExecuteChanged subscription on each change.
		/// </summary>
		public static readonly DependencyProperty SelectionChangeCommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandComboBox),
																new PropertyMetadata(null, CommandChanged));

		/// <summary>
		/// Holds the delegate most recently attached to a command's CanExecuteChanged.
		/// </summary>
		EventHandler canExecuteChangedHandler;
		public ICommand Command
		{
			get { return (ICommand)GetValue(SelectionChangeCommandProperty); }
			set { SetValue(SelectionChangeCommandProperty, value); }
		}

		/// <summary>
		/// Measures the first generated container without bounds and multiplies its height by the
		/// visible row count, which is all items capped at 8. It then adds 2 at each of border,
		/// grid and popup. With 12 items of height 20: 160, 162, 164, 166. Nothing changes when the
		/// list is empty or that container isn't generated yet.
		/// </summary>
		public void AdjustHeight()
		{
			if (Items.Count > 0)
			{
				ComboBoxItem item = (ComboBoxItem)ItemContainerGenerator.ContainerFromIndex(0);

				if (item == null)
				{
					// Container hasn't been generated yet.
					return;
				}

				// Performing a measure pass
				item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

				double ComboBoxItemHeight = item.DesiredSize.Height;

				int MaximumItemToShowInPopup;

				// Set number of items to show in Popup
				// If Items.Count is 8 or less show all items
				// Else show maximum 8 items
				if (Items.Count > 8)
				{
					MaximumItemToShowInPopup = 8;
				}
				else
				{
					MaximumItemToShowInPopup = Items.Count;

				}

				double popupDesiredHeight = MaximumItemToShowInPopup * ComboBoxItemHeight;
				PopupBorderHeight = popupDesiredHeight + 2;
				PopupGridHeight = PopupBorderHeight + 2;
				PopupHeight = PopupGridHeight + 2;
			}

		}

		#region Properties

		public static readonly DependencyProperty PopupHeightProperty =
			DependencyProperty.Register("PopupHeight", typeof(double), typeof(CommandComboBox));

		public double PopupHeight
		{
			get { return (double)GetValue(PopupHeightProperty); }
			set { SetValue(PopupHeightProperty, value); }
		}

		public static readonly DependencyProperty PopupBorderHeightProperty =
			DependencyProperty.Register("PopupBorderHeight", typeof(double), typeof(CommandComboBox));

		public double PopupBorderHeight
		{
			get { return (double)GetValue(PopupBorderHeightProperty); }
			set { SetValue(PopupBorderHeightProperty, value); }
		}

		public static readonly DependencyProperty PopupGridHeightProperty =
			DependencyProperty.Register("PopupGridHeight", typeof(double), typeof(CommandComboBox));

		public double PopupGridHeight
		{
			get { return (double)GetValue(PopupGridHeightProperty); }
			set { SetValue(PopupGridHeightProperty, value); }
		}


		#endregion

		#region LifeCycle

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			Loaded += ComboBoxEx_Loaded;
		}

		/// <summary>
		/// Needs a template part named "Popup" whose child is a FrameworkElement; that child's
		/// unbounded desired width becomes MinWidth, so the popup is at least as wide as its
		/// content.
		/// </summary>
		private void ComboBoxEx_Loaded(object sender, RoutedEventArgs e)
		{
			// programmatically update the popup min width
			if (GetTemplateChild("Popup") is Popup popup && popup.Child != null)
				if (popup.Child is FrameworkElement popupChild)
				{
					popupChild.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					popup.MinWidth = popupChild.DesiredSize.Width;
				}
		}
		#endregion


		/// <summary>
		/// For a ListViewItem this is its locally set Tag or else its Content; any other item is
		/// passed through, and it is null when nothing is selected.
		/// </summary>
		public object CommandParameter => GetItemData(SelectedItem);

		public IInputElement CommandTarget { get; set; }

		/// <summary>
		/// Hooks ItemsSource value changes here and again on each load, and drops the hook on
		/// unload.
		/// </summary>
		public CommandComboBox()
		{
			Loaded += ComboBox_Loaded;
			Unloaded += ComboBox_Unloaded;
			// The weird thing here is that ItemSource doesn't fire a I'm Changed Event and PropertyChanged doesn't do anything
			// anyway there you go
			DependencyPropertyDescriptor.FromProperty(ItemsSourceProperty, typeof(ListView))?.AddValueChanged(this, ItemSourceChanged);
		}

		#region Sorting

		public IList<SortDescription> SortDescriptions
		{
			get => (IList<SortDescription>)GetValue(SortDescriptionsProperty);
			set => SetValue(SortDescriptionsProperty, value);
		}

		/// <summary>
		/// The change callback only refreshes the view; SetupSorting is what copies the list onto
		/// the view.
		/// </summary>
		public static readonly DependencyProperty SortDescriptionsProperty = DependencyProperty.Register("SortDescriptions", typeof(IList<SortDescription>), typeof(CommandComboBox), new PropertyMetadata(default(IList<SortDescription>), SortDescriptionsChanged));

		public static void SortDescriptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			var cb = d as CommandComboBox;
			cb?.SetSorting();
		}

		private void ComboBox_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding leaves a single ItemSourceChanged subscription, though the
			// constructor already added one and Loaded can fire more than once.
			var descriptor = DependencyPropertyDescriptor.FromProperty(ItemsSourceProperty, typeof(ListView));
			descriptor?.RemoveValueChanged(this, ItemSourceChanged);
			descriptor?.AddValueChanged(this, ItemSourceChanged);
			SetupSorting();
		}

		private void ComboBox_Unloaded(object sender, RoutedEventArgs e)
		{
			DependencyPropertyDescriptor.FromProperty(ItemsSourceProperty, typeof(ListView))?.RemoveValueChanged(this, ItemSourceChanged);
		}

		private void ItemSourceChanged(object sender, EventArgs e)
		{
			// Only observable sources lead to AdjustHeight from here; other sources are only
			// sorted.
			if (ItemsSource is INotifyCollectionChanged)
			{
				((INotifyCollectionChanged)ItemsSource).CollectionChanged += CommandComboBox_CollectionChanged;
			}
			SetupSorting();
		}

		private void CommandComboBox_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			AdjustHeight();
		}

		private void SetupSorting()
		{
			var view = (CollectionView)CollectionViewSource.GetDefaultView(ItemsSource);

			// A view with exactly one item, or one that can't sort, is left alone; an empty view
			// still gets the descriptions.
			if (view == null || SortDescriptions == null || view.Count == 1 || !view.CanSort) return;

			// DeferRefresh batches the clear and all adds into one refresh when the block is
			// disposed.
			using (view.DeferRefresh())
			{
				view.SortDescriptions.Clear();
				foreach (var desc in SortDescriptions)
				{
					view.SortDescriptions.Add(desc);
				}
			}
		}

		private void SetSorting()
		{
			var view = (CollectionView)CollectionViewSource.GetDefaultView(ItemsSource);
			if (view == null)
				return;
			view.Refresh();
		}

		#endregion

		private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CommandComboBox)d).HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
		}

		void HookUpCommand(ICommand oldCommand, ICommand newCommand)
		{
			if (oldCommand != null)
			{
				RemoveCommand(oldCommand, newCommand);
			}
			// Runs even for a null new command, so the stored handler is replaced either way, but
			// only a non-null command is subscribed.
			AddCommand(oldCommand, newCommand);
		}

		void RemoveCommand(ICommand oldCommand, ICommand newCommand)
		{
			EventHandler handler = CanExecuteChanged;
			oldCommand.CanExecuteChanged -= handler;
		}

		void AddCommand(ICommand oldCommand, ICommand newCommand)
		{
			EventHandler handler = CanExecuteChanged;
			canExecuteChangedHandler = handler;
			if (newCommand != null)
			{
				newCommand.CanExecuteChanged += canExecuteChangedHandler;
			}
		}


		/// <summary>
		/// Passes CommandTarget when the command is a RoutedCommand so it is evaluated against that
		/// element; with no Command, IsEnabled is left unchanged.
		/// </summary>
		private void CanExecuteChanged(object sender, EventArgs e)
		{
			if (Command != null)
			{
				RoutedCommand command = Command as RoutedCommand;

				// If a RoutedCommand.
				if (command != null)
				{

					if (command.CanExecute(CommandParameter, CommandTarget))
					{
						IsEnabled = true;
					}
					else
					{
						IsEnabled = false;
					}
				}
				// If a not RoutedCommand.
				else if (Command.CanExecute(CommandParameter))
				{
					IsEnabled = true;
				}
				else
				{
					IsEnabled = false;
				}
			}
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			// The command runs before the base raises SelectionChanged, so that event's handlers
			// see its effects; when CanExecute is false the selection still changes.
			if (Command != null && Command.CanExecute(CommandParameter))
			{
				Command.Execute(CommandParameter);

			}
			base.OnSelectionChanged(e);
		}

		public static object GetItemData(object obj)
		{
			ListViewItem listItem = obj as ListViewItem;
			if (listItem != null)
			{
				// ReadLocalValue tells a Tag that was set, even to null, from one never set, so
				// only a set Tag replaces Content.
				if (listItem.ReadLocalValue(FrameworkElement.TagProperty) != DependencyProperty.UnsetValue)
				{
					return listItem.GetValue(FrameworkElement.TagProperty);

				}
				return listItem.Content;
			}
			return obj;
		}
	}
}

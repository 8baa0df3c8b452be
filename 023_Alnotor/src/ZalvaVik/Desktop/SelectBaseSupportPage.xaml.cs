using Alnotor.Infrastructure;
using App = Alnotor.ZalvaVik.Desktop.Support.App;
using Alnotor.Infrastructure.Forms;
using MultiLang;
using Alnotor.ZalvaVik.Desktop.Support;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Alnotor.ZalvaVik.Desktop
{
	/// <summary>
	/// Page to select the app for support
	/// </summary>
	public partial class SelectBaseSupportPage : UserForm, INavigationController
	{
		private AppsManager manager = new AppsManager();
		private ObservableCollection<InstanceGroup> treeContent;
		private InstanceDisplay selectedInstance = null;
		private bool cango = false;
		public SelectBaseSupportPage()
		{
			InitializeComponent();
		}
		/// <inheritdoc cref="UserForm{TFormModel}.Title"/>
		public override string Title => TR.Translate("AkTYkw-1404", "Selecting the ZalvaVik database");
		/// <inheritdoc cref="INavigationController.ForwardEnabled"/>
		public bool ForwardEnabled => true;
		/// <inheritdoc cref="INavigationController.BackEnabled"/>
		public bool BackEnabled => false;
		/// <inheritdoc cref="INavigationController.FinishEnabled"/>
		public bool FinishEnabled => false;
		/// <summary>
		/// Refresh triggers for tab, need to call this every time with property change
		/// </summary>
		public Action OnPropertiesChanged { get; set; }
		/// <summary>
		/// Closes page
		/// </summary>
		private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = cango;
			e.Handled = true;
		}
		/// <summary>
		/// Closes page
		/// </summary>
		private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			//got to go out
			ApplicationCommands.Close.Execute(true, Parent as IInputElement);
		}
		/// <summary>
		/// Content of the tree with the apps
		/// </summary>
		public ObservableCollection<InstanceGroup> TreeContent
		{
			get
			{
				if (treeContent == null)
					FillTree();
				return treeContent;
			}
		}
		public bool IsSelected => SelectedInstance != null;
		public bool IsSelectedServer => SelectedInstance != null && (SelectedInstance.IsServer || SelectedInstance.IsRemoteServer);
		public bool IsSelectedInDeviceMode => SelectedInstance != null && SelectedInstance.IsDeviceMode;
		/// <summary>
		/// Selected app instance
		/// </summary>
		public InstanceDisplay SelectedInstance
		{
			get => selectedInstance;
			set => SetSelectedInstance(value);
		}
		/// <summary>
		/// Filling the tree items
		/// </summary>
		private void FillTree(bool refresh = false)
		{
			treeContent = new ObservableCollection<InstanceGroup>();
			var instances = manager.GetAppInstances(refresh);
			var errorInstances = new List<InstanceDisplay>();

			List<InstanceDisplay> temp = GetCustomInstances(instances, (inst, instSettings) => !instSettings.ServerMode, errorInstances);
			if (temp.Count > 0)
				treeContent.Add(new InstanceGroup()
				{
					Name = TR.Translate("AVPGUw-16", "Without a server"),
					AppInstances = temp
				});

			temp = GetCustomInstances(instances, (inst, instSettings) => instSettings.LocalServerMode, errorInstances);
			if (temp.Count > 0)
				treeContent.Add(new InstanceGroup()
				{
					Name = TR.Translate("AVPGVA-17", "Local Server"),
					AppInstances = temp
				});

			temp = GetCustomInstances(instances, (inst, instSettings) => instSettings.RemoteServerMode, errorInstances);
			if (temp.Count > 0)
				treeContent.Add(new InstanceGroup()
				{
					Name = TR.Translate("AVPGVQ-18", "Remote connection"),
					AppInstances = temp
				});

			if (errorInstances.Count > 0)
				treeContent.Add(new InstanceGroup()
				{
					Name = TR.Translate("AVPHsg-52", "Uploaded with errors"),
					AppInstances = errorInstances
				});
		}

		/// <summary>
		/// Filling list of apps to the tree
		/// </summary>
		/// <param name="instances">Instances collection</param>
		/// <param name="selectRule">Filtering rule for selection an instances</param>
		/// <param name="errorInstances">Returns instances that did not load. </param>
		/// <returns></returns>
		private List<InstanceDisplay> GetCustomInstances(AppInstanceCollection instances, SelectCustomInstance selectRule, List<InstanceDisplay> errorInstances)
		{
			var result = new List<InstanceDisplay>();

			foreach (AppInstance inst in instances)
			{
				try
				{
					AppInstanceSettings instSettings = inst.GetSettings();
					if (selectRule(inst, instSettings))
						result.Add(new InstanceDisplay(inst));
				}
				catch (Exception ex)
				{
					if (errorInstances.Find(err => err.Instance == inst) == null)
						errorInstances.Add(new InstanceDisplay(inst, ex.Message));
					Log.Write(String.Format(TR.Translate("AVPHpw-51", "Error loading the '{0}' database settings."), inst.Name), ex);
				}
			}

			return result;
		}
		/// <summary>
		/// Selection processing in the tree
		/// </summary>
		/// <param name="sender">element</param>
		/// <param name="e">Arguments</param>
		private void Instance_Selected(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			SetSelectedInstance(e.NewValue as InstanceDisplay, true);
		}
		//Forced instance selection
		private void SetSelectedInstance(InstanceDisplay value, bool fromRealEvent = false)
		{
			selectedInstance = value;
			//fromUIEvent - there is an event from UI. Then we don't need to stress and we don't need to undo Selected
			if (!fromRealEvent && value != null)
			{
				TreeViewItem item = FindItem(appsView, value);
				if (item != null && !(bool)item.GetValue(TreeViewItem.IsSelectedProperty))
					item.SetValue(TreeViewItem.IsSelectedProperty, true);

			}
			cango = selectedInstance != null;
			OnPropertyChanged(nameof(IsSelected));
			OnPropertyChanged(nameof(IsSelectedServer));
			OnPropertyChanged(nameof(IsSelectedInDeviceMode));
			OnPropertyChanged(nameof(SelectedInstance));
		}
		/// <summary>
		/// find the tree item
		/// </summary>
		/// <param name="root">parent container</param>
		/// <param name="val">item</param>
		/// <returns>container with the item</returns>
		private TreeViewItem FindItem(ItemsControl root, object val)
		{
			DependencyObject container = root.ItemContainerGenerator.ContainerFromItem(val);
			if (container != null)
				return container as TreeViewItem;

			for (int i = 0; i < root.Items.Count; i++)
			{
				ItemsControl child = root.ItemContainerGenerator.ContainerFromItem(root.Items[i]) as ItemsControl;
				if (child != null)
				{
					TreeViewItem result = FindItem(child, val);
					if (result != null) return result;
				}
			}
			return null;
		}
		/// <summary>
		/// Return true while the control can be remove from the form
		/// </summary>
		public bool AbortEnabled => true;
		public string ForwardButtonText => TR.Translate("AV43GQ-280", "Start");
		/// <summary>
		/// Skip property is only visible if we want to skip
		/// </summary>
		public bool SkipVisible => false;
		/// <summary>
		/// Skip property is only enabled, if we have something to skip
		/// </summary>
		public bool SkipEnabled => false;
		/// <summary>
		/// Refresh page on show
		/// </summary>
		public void RefreshOnShow()
		{
		}
		/// <summary>
		/// Trigger before go to the next page. Should return true - if we need to forward or false if we have to stop here because of some reason
		/// </summary>
		/// <returns></returns>
		public bool DoSomethingBeforeForward()
		{
			if (SelectedInstance == null)
				return false;
			App.Instance = null;
			App.ArgumentsAppInstanceId = SelectedInstance.Instance.Id;
			var temp = App.Instance;
			return false;
		}
		/// <summary>
		/// Opportunity to do something before closing the dialogue
		/// </summary>
		public void OnClosing()
		{
		}
		private delegate bool SelectCustomInstance(AppInstance inst, AppInstanceSettings instSettings);
	}
}

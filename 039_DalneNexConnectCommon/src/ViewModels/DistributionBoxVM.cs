/*
 * Backs the distribution box insert dialog. The constructor builds the model from the product, the
 * platform and the systems. The OK and Cancel commands record DialogResult and then invoke
 * CloseWindow when it is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BelviLix.Plugins;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Models;
using RenriRix.Data;
using RenriRix.ViewModels;
using Welvidor.WPFAPI.ViewModels;

namespace DalneNex.Connect.Common.ViewModels
{
    /// <summary>The installation properties of a distribution box: its system and levels, confirmed with OK.</summary>
    public class DistributionBoxVM : VMBase
    {
        public DistributionBoxVM(string title, ProductData productData, PluginPlatform platform, List<BelviLixProjectSystem> systems)
        {
            Title = title;
            // A null list becomes an empty one, so the model and the view always get a list.
            Systems = systems ?? new List<BelviLixProjectSystem>();
            CurrentDistBox = new DistributionBoxModel(productData, platform, Systems);
            // OK can run only once the model has a system chosen; Cancel can always run.
            OkCommand = new RelayCommand(_ => CurrentDistBox.BelviLixSystem != null, _ => Close(true));
            CancelCommand = new RelayCommand(_ => true, _ => Close(false));
        }

        public string Title { get; }

        public List<BelviLixProjectSystem> Systems { get; }

        public DistributionBoxModel CurrentDistBox { get; }

        public bool DialogResult { get; private set; }

        public Action CloseWindow { get; set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private void Close(bool result)
        {
            // Set before CloseWindow runs, so code reacting to the close already sees the result.
            DialogResult = result;
            CloseWindow?.Invoke();
        }
    }
}

/*
 * View model for picking routing parameter sets: it holds the sampled sets, their names, the
 * active set's name and an all-sets flag, and raises PropertyChanged for bindings. Setters that
 * feed derived properties announce those as well. SetNames, ActiveParameterSet and UseAllSets
 * carry explicit JSON names.
 */
using MLUfhRoutingLibrary.Models;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnderfloorHeating.UI.ViewModels
{
    public class RoutingSettingsVm : INotifyPropertyChanged
    {
        private System.Collections.Generic.List<MLSampleOutput> _parameterSets;
        private string _activeParameterSet;
        private bool _useAllSets;
        
        /// <summary>
        /// Removes every subscriber at once, so later changes raise no events until handlers are
        /// attached again.
        /// </summary>
        public void ClearNotifications()
        {
            PropertyChanged = null;
        }

        public MLSampleOutput ActiveParameters
        {
            get
            {
                // Looked up by name on each read: a blank name, a null list or no matching
                // SampledParams.Name gives null. With sets named A and B and ActiveParameterSet B,
                // the second set is returned.
                if (!string.IsNullOrWhiteSpace(ActiveParameterSet) &&
                    ParameterSets?.Any(s => s.SampledParams.Name == ActiveParameterSet) == true)
                    return ParameterSets.First(s => s.SampledParams.Name == ActiveParameterSet);
                return null;
            }
        }

        public System.Collections.Generic.List<MLSampleOutput> ParameterSets
        {
            get { return _parameterSets; }
            set
            {
                _parameterSets = value;
                OnPropertyChanged();
            }
        }


        private System.Collections.Generic.List<string> _setNames;
        [JsonProperty("SetNames")]
        public System.Collections.Generic.List<string> SetNames
        {
            get { return _setNames; }
            set { _setNames = value; OnPropertyChanged(); }
        }


        [JsonProperty("ActiveParameterSet")]
        public string ActiveParameterSet
        {
            get { return _activeParameterSet; }
            set
            {
                _activeParameterSet = value; 
                OnPropertyChanged();
                // ActiveParameters depends on this name, so its bindings are told to re-read as
                // well.
                OnPropertyChanged(nameof(ActiveParameters));
            }
        }

        [JsonProperty("UseAllSets")]
        public bool UseAllSets
        {
            get { return _useAllSets; }
            set { _useAllSets = value; OnPropertyChanged(); OnPropertyChanged(nameof(AreParametersEditable)); }
        }
        /// <summary>
        /// Editing is allowed only while UseAllSets is false; the UseAllSets setter also raises
        /// this name.
        /// </summary>
        public bool AreParametersEditable => !UseAllSets;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

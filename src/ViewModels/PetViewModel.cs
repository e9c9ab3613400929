/*
 * Loads one pet's record by id, exposes it with its weight history for binding, and drives a
 * linear weight diagram supplied by the view. The constructor starts an unawaited load, which
 * fills Pet, fills the diagram and then clears IsLoading. UpdatePetWeightList fetches the weights
 * again, redraws the diagram and refills the list. ReduceDiagramValues averages consecutive
 * weights into groups, and each call makes the groups larger. Max and Min are read back from the
 * diagram after every redraw, and ShowInfo is set whenever the plotted series holds 100 or more
 * points.
 */
using PetHealthManager;
using System.Collections.ObjectModel;
using PetHealthManager.Classes;
using PetHealthManager.Commands;
using PetHealthManager.Views;
using Microsoft.Maui.Controls.Shapes;
namespace PetHealthManager.ViewModels
{
    public class PetViewModel : ViewModelBase
    {
        /// <summary>
        /// The view's diagram, set once in the constructor; every redraw and every Max/Min read
        /// goes through it.
        /// </summary>
        private PetHealthManager.Views.DiagramLinear diagram;

        private Pet pet = new Pet();
        public Pet Pet
        {
            get => pet;
            set
            {
                pet = value;
                OnPropertyChanged(nameof(Pet));
            }
        }

        /// <summary>
        /// Starts as the same glyph that GetPetData picks for gender "f".
        /// </summary>
        private string gender = "\uF221";
        public string Gender
        {
            get => gender;
            set
            {
                gender = value;
                OnPropertyChanged(nameof(Gender));
            }
        }
        private bool weightLoading = true;
        public bool WeightLoading
        {
            get => weightLoading;
            set
            {
                weightLoading = value;
                OnPropertyChanged(nameof(WeightLoading));
            }
        }

        private bool showInfo;
        public bool ShowInfo
        {
            get => showInfo;
            set
            {
                showInfo = value;
                OnPropertyChanged(nameof(ShowInfo));
            }
        }


        private ObservableCollection<WeightConverted> weights = new ObservableCollection<WeightConverted>();
        public ObservableCollection<WeightConverted> Weights
        {
            get => weights;
            set
            {
                weights = value;
                OnPropertyChanged(nameof(Weights));
            }
        }

        /// <summary>
        /// Max and Min are never computed here; each redraw fills them from diagram.GetMinMaxInt.
        /// </summary>
        private int max;
        public int Max
        {
            get => max;
            set
            {
                max = value;
                OnPropertyChanged(nameof(Max));
            }
        }

        private int min;
        public int Min
        {
            get => min;
            set
            {
                min = value;
                OnPropertyChanged(nameof(Min));
            }
        }

        private string title = "";
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private bool isLoading = true;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public ChangeDiagramLastCommand ChangeDiagramLastCommand { get; set; }
        public ChangeDiagramTotalCommand ChangeDiagramTotalCommand { get; set; }
        public ReduceDiagramValuesCommand ReduceDiagramValuesCommand { get; set; }
        public HideWarningMessageCommand HideWarningMessageCommand { get; set; }

        /// <summary>
        /// Group size for ReduceDiagramValues, which adds 2 after each use; UpdatePetWeightList
        /// sets it back to 2.
        /// </summary>
        private int reduceSteps = 2;

        /// <summary>
        /// The commands are built before the load starts, and each one keeps a reference to this
        /// view model.
        /// </summary>
        public PetViewModel(Microsoft.Maui.Controls.INavigation navigation, string petid, DiagramLinear diagram) : base(navigation)
        {
            ChangeDiagramLastCommand = new ChangeDiagramLastCommand(this);
            ChangeDiagramTotalCommand = new ChangeDiagramTotalCommand(this);
            ReduceDiagramValuesCommand = new ReduceDiagramValuesCommand(this);
            HideWarningMessageCommand = new HideWarningMessageCommand(this);

            IsLoading = true;
            Title = "Pets";
            this.diagram = diagram;
            // GetPetData is async void and is not awaited, so the constructor returns while the
            // fetch is still running.
            GetPetData(petid, this.diagram);
        }
        public void UpdateList()
        {
            // Fills the list from Pet.WeightDetails; does nothing while Weights holds any item, so
            // a caller that wants it reloaded clears it first.
            if( Weights.Count > 0 ) return;
            Task.Run(async () =>
            {
                if (Pet.WeightDetails != null)
                {
                    WeightLoading = true;
                    // Assigning a new collection raises the change notice, so bindings move to the
                    // empty list before items arrive.
                    Weights = new ObservableCollection<WeightConverted>();
                    foreach (WeightConverted weight in Pet.WeightDetails)
                    {
                        WeightConverted conv = new WeightConverted
                        {
                            Date = weight.Date,
                            Weight = weight.Weight,
                            Id = weight.Id
                        };
                        // Each copy is added on the main thread, and the 10 ms pause makes entries
                        // appear one by one.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            Weights.Add(conv);
                        });
                        await Task.Delay(10);
                    }
                    WeightLoading = false;
                }
            });
        }
        /// <summary>
        /// Reloads the pet's weight entries and refreshes the diagram.
        /// </summary>
        public async void UpdatePetWeightList(bool all)
        {
            reduceSteps = 2;
            EndpointHandler handler = new EndpointHandler();
            // The all flag goes unchanged to GetWeight, which replaces WeightDetails.
            pet.WeightDetails = await handler.GetWeight(pet.Details.Id, all);
            // Both calls read the WeightDetails just fetched; UpdateList still skips the refill
            // while Weights holds any item.
            UpdateDiagram();
            UpdateList();
        }

        /// <summary>
        /// Load Pet Details on start and update diagram
        /// </summary>
        private async void GetPetData(string petid, DiagramLinear dia)
        {
            EndpointHandler handler = new EndpointHandler();
            (bool success, Pet loadedPet) = await handler.GetPet(petid);
            if (success)
            {
                // Update runs on the loaded details before they are published through Pet.
                loadedPet.Details.Update();
                Pet = loadedPet;
                UpdateDiagram();
            }
            // If the load failed and Details is null, the comparison is false and the non-"f"
            // glyph is chosen.
            Gender = Pet.Details?.Gender == "f" ? "\uF221" : "\uF222";
            // Cleared whether or not the load succeeded.
            IsLoading = false;
        }

        public void ReduceDiagramValues()
        {
            List<DiaValue> values = new List<DiaValue>();
            int groupCount = 0;
            double groupSum = 0;
            if (Pet.WeightDetails == null) return;
            // With reduceSteps 2 and weights 10, 13, 14, 16, 18, the groups are (10,13)→11 and
            // (14,16)→15, and the leftover 18 becomes a one-item group.
            foreach (WeightConverted w in Pet.WeightDetails)
            {
                groupSum += w.Weight;
                groupCount++;
                if (groupCount == reduceSteps)
                {
                    // The cast truncates the average, so 11.5 becomes 11.
                    int groupAverage = (int)(groupSum / groupCount);
                    values.Add(new DiaValue { Value = groupAverage, DateTime = w.Date });
                    groupCount = 0;
                    groupSum = 0;
                }
            }
            //Add non complete values
            if( groupCount > 0)
            {
                int groupAverage = (int)( groupSum / groupCount );
                // A partial group takes the date of the last entry, because the loop has ended.
                values.Add(new DiaValue { Value = groupAverage, DateTime = Pet.WeightDetails.Last().Date });
            }

            // The next call groups 2 more entries at a time: 2, then 4, then 6.
            reduceSteps += 2;
            // The ShowInfo test is applied to the reduced series, so enough calls bring the count
            // under 100.
            if (values.Count >= 100)
            {
                ShowInfo = true;
            }
            else
            {
                ShowInfo = false;
            }
            // Unlike UpdateDiagram, this calls the diagram on whatever thread invoked the method.
            diagram.UpdateDiagram(values);
            (Max, Min) = diagram.GetMinMaxInt();
        }

        private void UpdateDiagram()
        {
            // The points are built on a worker thread, and ShowInfo is set from that thread.
            Task.Run(() =>
            {
                List<DiaValue> values = new List<DiaValue>();
                if( Pet.WeightDetails != null)
                {
                    foreach (WeightConverted v in Pet.WeightDetails)
                    {
                        values.Add(new DiaValue { Value = v.Weight, DateTime = v.Date });
                    }

                    if(values.Count >= 100)
                    {
                        ShowInfo = true;
                    }
                    else
                    {
                        ShowInfo = false;
                    }

                    // The diagram is redrawn, and Max and Min are read back, on the main thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        diagram.UpdateDiagram(values);

                        (Max, Min) = diagram.GetMinMaxInt();
                    });
                }

            });
        }
    }
}

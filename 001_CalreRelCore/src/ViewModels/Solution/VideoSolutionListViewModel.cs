/*
 * Steps through a list of solutions one at a time. Prepare takes the starting solution and its
 * list, then SelectSolution finds the neighbours by list position, sets each entry's highlight
 * colour and invokes OnSolutionChange. The tap, Prev and Next commands all go through that one
 * method, so CurrentSolution, PrevSolution, NextSolution and the highlight stay consistent.
 * Commands are built anew on every read, so setters raise notifications for them to make bound
 * views fetch a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalreRel.Core.Models.Solution;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace CalreRel.Core.ViewModels.Solution
{
    public class VideoSolutionListViewModel : BaseViewModel<Tuple<SolutionModel, List<SolutionModel>>>
    {
        /// <summary>
        /// Optional callback that receives the newly selected solution at the end of each
        /// SelectSolution call that does not throw.
        /// </summary>
        Action<SolutionModel> _OnSolutionChange;
        public Action<SolutionModel> OnSolutionChange
        {
            get { return _OnSolutionChange; }
            set
            {
                if (Equals(_OnSolutionChange, value)) return;
                _OnSolutionChange = value;
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => OnSolutionChange);
            }
        }

        SolutionModel _CurrentSolution;
        public SolutionModel CurrentSolution
        {
            get { return _CurrentSolution; }
            set
            {
                if (Equals(_CurrentSolution, value)) return;
                SetProperty(ref _CurrentSolution, value);
                RaisePropertyChanged(() => HasPrev);
                RaisePropertyChanged(() => HasNext);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
            }
        }

        SolutionModel _nextSolution;
        public SolutionModel NextSolution
        {
            get { return _nextSolution; }
            set
            {
                if (Equals(_nextSolution, value)) return;
                _nextSolution = value;
                RaisePropertyChanged(() => HasNext);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => NextSolution);
            }
        }


        SolutionModel _prevSolution;
        public SolutionModel PrevSolution
        {
            get { return _prevSolution; }
            set
            {
                if (Equals(_prevSolution, value)) return;
                _prevSolution = value;
                RaisePropertyChanged(() => HasPrev);
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => PrevSolution);
            }
        }

        List<SolutionModel> _SolutionList;
        public List<SolutionModel> SolutionList
        {
            get { return _SolutionList; }
            set
            {
                if (Equals(_SolutionList, value)) return;
                _SolutionList = value;
                RaisePropertyChanged(() => PrevCommand);
                RaisePropertyChanged(() => NextCommand);
                RaisePropertyChanged(() => SolutionList);
            }
        }

        /// <summary>
        /// A neighbour counts only when it exists and is not the current solution itself.
        /// </summary>
        public bool HasPrev => PrevSolution != null && CurrentSolution != PrevSolution;
        public bool HasNext => NextSolution != null && CurrentSolution != NextSolution;

        /// <summary>
        /// Item1 is the starting solution and Item2 its list; the list must be set before
        /// SelectSolution, which indexes into it.
        /// </summary>
        public override void Prepare(Tuple<SolutionModel, List<SolutionModel>> param)
        {
            CurrentSolution = param.Item1;
            SolutionList = param.Item2;
            SelectSolution(CurrentSolution);
        }

        Task SelectSolution(SolutionModel selectedSolution)
        {
            try
            {
                if (selectedSolution == null) return Task.CompletedTask;
                // IndexOf gives -1 when the solution is not in the list; prevIndex is then -2 and
                // nextIndex 0, so both neighbours become null.
                var currentIndex = SolutionList.IndexOf(selectedSolution);

                CurrentSolution = selectedSolution;

                // With three items and index 0, prevIndex -1 leaves no previous; with index 2,
                // PrevSolution is the item at index 1.
                var prevIndex = currentIndex - 1;
                if (prevIndex < 0 || prevIndex >= SolutionList.Count)
                {
                    PrevSolution = null;
                }
                else
                {
                    PrevSolution = SolutionList[prevIndex];
                }

                // With three items and index 2, nextIndex 3 equals Count, so NextSolution is null;
                // the check on zero covers the not-found case.
                var nextIndex = currentIndex + 1;
                if (nextIndex <= 0 || nextIndex >= SolutionList.Count)
                {
                    NextSolution = null;
                }
                else
                {
                    NextSolution = SolutionList[nextIndex];
                }

                // Highlighting matches on QuestionId rather than on the object, so every entry
                // sharing the selected QuestionId gets the primary colour and the rest turn
                // transparent.
                SolutionList.ForEach(c =>
                {
                    c.CurrentSolutionColor = c.QuestionId == selectedSolution.QuestionId
                        ? AppColors.PrimaryColor
                        : Color.Transparent;
                });

                OnSolutionChange?.Invoke(CurrentSolution);

                return Task.CompletedTask;
            }
            catch
            {
                // Any exception ends selection quietly; properties set before it keep their new
                // values.
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// A null item leaves the selection and neighbours unchanged.
        /// </summary>
        public ICommand SolutionSelectedCommand =>
            new Command<SolutionModel>(async solution => await SelectSolution(solution));

        public ICommand PrevCommand =>
            new Command(() => SelectSolution(PrevSolution));

        public ICommand NextCommand =>
            new Command(() => SelectSolution(NextSolution));
    }
}

/*
 * Holds one lesson's entry in an exam score calculation: its question count, the true and wrong
 * answer counts, and a net value. The string properties convert entered text into the numeric
 * counts. The numeric setters keep true plus wrong within QuestionCount; when the sum would exceed
 * it, they reset the count being set to 0 and show an alert. Title is derived from Name and
 * QuestionCount, so both of those setters also raise Title.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.CalculateScore
{
    public class TryingExamLessonModel : MvxViewModel
    {
        public TryingExamLessonModel()
        {

        }

        private int _id;
        private string _name;
        private int _tryingExamCategorySectionLessonId;
        private List<LessonCoefficientModel> _coefficeints;
        private int _questionCount;

        private int _trueAnswerCount;
        private int _wrongAnswerCount;

        private string _trueAnswerCountText;
        private string _wrongAnswerCountText;

        private double _netCount;

        public int LessonId
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                RaisePropertyChanged(() => LessonId);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                // Title is computed from Name, so bindings to Title are told to refresh as well.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Name);
            }
        }

        public int TryingExamCategorySectionLessonId
        {
            get => _tryingExamCategorySectionLessonId;
            set
            {
                if (_tryingExamCategorySectionLessonId == value)
                    return;

                _tryingExamCategorySectionLessonId = value;
                RaisePropertyChanged(() => TryingExamCategorySectionLessonId);
            }
        }

        public List<LessonCoefficientModel> Coefficients
        {
            get => _coefficeints;
            set
            {
                if (Equals(_coefficeints, value))
                    return;

                _coefficeints = value;
                RaisePropertyChanged(() => Coefficients);
            }
        }

        public int QuestionCount
        {
            get => _questionCount;
            set
            {
                if (_questionCount == value)
                    return;

                _questionCount = value;
                // Title includes the question count, so it is refreshed too; changing
                // QuestionCount does not recheck the true and wrong counts already entered.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => QuestionCount);
            }
        }

        public int TrueAnswerCount
        {
            get => _trueAnswerCount;
            set
            {
                if (_trueAnswerCount == value)
                    return;

                // The new value is stored and announced first; the check below then either keeps
                // it or replaces it with 0.
                _trueAnswerCount = value;
                RaisePropertyChanged(() => TrueAnswerCount);
                RaisePropertyChanged(() => TrueAnswerCount);

                // Example with QuestionCount 20 and WrongAnswerCount 5: setting 15 gives a sum of
                // 20 and is kept. Setting 16 gives 21, so the count drops to 0 and an alert states
                // the maximum. With QuestionCount still 0, any positive value is rejected.
                if (_wrongAnswerCount + value <= QuestionCount)
                {
                    _trueAnswerCount = value;
                    RaisePropertyChanged(() => TrueAnswerCount);
                }

                else
                {
                    _trueAnswerCount = 0;
                    RaisePropertyChanged(() => TrueAnswerCount);
                    UserDialogs.Instance.Alert(new AlertConfig()
                    {
                        Message = "Toplam soru sayısı en fazla " + QuestionCount.ToString() + " olabilir.",
                        OkText = "Kapat"
                    });
                    RaisePropertyChanged(() => TrueAnswerCount);
                }
            }
        }

        public int WrongAnswerCount
        {
            get => _wrongAnswerCount;
            set
            {
                if (_wrongAnswerCount == value)
                    return;

                _wrongAnswerCount = value;
                RaisePropertyChanged(() => WrongAnswerCount);
                RaisePropertyChanged(() => WrongAnswerCount);

                // Mirror of the TrueAnswerCount rule: true plus wrong may not exceed
                // QuestionCount, and only the count being set is reset to 0.
                if (_trueAnswerCount + value <= QuestionCount)
                {
                    _wrongAnswerCount = value;
                    RaisePropertyChanged(() => WrongAnswerCount);
                }

                else
                {
                    _wrongAnswerCount = 0;
                    RaisePropertyChanged(() => WrongAnswerCount);
                    UserDialogs.Instance.Alert(new AlertConfig()
                    {
                        Message = "Toplam soru sayısı en fazla " + QuestionCount.ToString() + " olabilir.",
                        OkText = "Kapat"
                    });
                    RaisePropertyChanged(() => WrongAnswerCount);
                }

            }
        }

        public string TrueAnswerCountText
        {
            get => _trueAnswerCountText;
            set
            {
                if (string.Equals(_trueAnswerCountText, value, StringComparison.Ordinal))
                    return;


                // "0" and the empty string both leave the field blank and set the count to 0, so
                // the input shows empty rather than a zero.
                if (value == "0")
                {
                    _trueAnswerCountText = string.Empty;
                    RaisePropertyChanged(() => TrueAnswerCountText);
                    TrueAnswerCount = 0;
                }
                else if (value == string.Empty)
                {
                    _trueAnswerCountText = string.Empty;
                    RaisePropertyChanged(() => TrueAnswerCountText);
                    TrueAnswerCount = 0;
                }
                else
                {
                    _trueAnswerCountText = value;
                    RaisePropertyChanged(() => TrueAnswerCountText);
                    // Convert.ToInt32 throws FormatException for non-numeric text and
                    // OverflowException beyond int range, and converts null to 0. The assignment
                    // goes through the TrueAnswerCount setter, so the limit check and alert apply
                    // here.
                    TrueAnswerCount = (Convert.ToInt32(value));
                    // If the count ended at 0, the text is cleared directly without its setter.
                    // That happens either because the text parsed to zero, such as "00", or
                    // because the limit check rejected it.
                    if (TrueAnswerCount == 0)
                        _trueAnswerCountText = string.Empty;
                }

                // This final notification publishes whatever the text field holds now, including a
                // blank written directly above.
                RaisePropertyChanged(() => TrueAnswerCountText);
            }
        }

        public string WrongAnswerCountText
        {
            get => _wrongAnswerCountText;
            set
            {
                if (string.Equals(_wrongAnswerCountText, value, StringComparison.Ordinal))
                    return;

                if (value == "0")
                {
                    _wrongAnswerCountText = "";
                    RaisePropertyChanged(() => WrongAnswerCountText);
                    WrongAnswerCount = 0;
                }
                else if (value == string.Empty)
                {
                    _wrongAnswerCountText = "";
                    RaisePropertyChanged(() => WrongAnswerCountText);
                    WrongAnswerCount = 0;
                }
                else
                {
                    _wrongAnswerCountText = value;
                    RaisePropertyChanged(() => WrongAnswerCountText);
                    // Same flow as the true-answer text: parsing and the range check go through
                    // WrongAnswerCount, and a resulting 0 blanks the text.
                    WrongAnswerCount = (Convert.ToInt32(value));
                    if (WrongAnswerCount == 0)
                        _wrongAnswerCountText = "";

                }

                RaisePropertyChanged(() => WrongAnswerCountText);
            }
        }

        public double NetCount
        {
            get => _netCount;
            set
            {
                // NetCount is only stored and notified here; no code in this class computes it
                // from the answer counts.
                if (_netCount == value)
                    return;

                _netCount = value;
                RaisePropertyChanged(() => NetCount);
            }
        }

        /// <summary>
        /// Example: Name "Algebra" and QuestionCount 14 give "Algebra (14 Soru)"; a null Name is
        /// joined as empty, leaving a leading space.
        /// </summary>
        public string Title => string.Join(" ", Name, "(" + QuestionCount.ToString() + " Soru)");
    }
}

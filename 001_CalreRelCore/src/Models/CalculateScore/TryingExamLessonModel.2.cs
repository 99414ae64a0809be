/*
 * Holds one lesson row of a trial exam score calculation, where the user types true and wrong
 * answer counts as text. Each text setter turns "0" and empty input into an empty field with a
 * count of 0; any other input is parsed and passed to the matching integer setter. The integer
 * setters check that true plus wrong does not exceed QuestionCount, reading the other count from
 * its backing field. If it does, they reset their own count to 0 and show an alert. Title is
 * derived from Name and QuestionCount, so those two setters also announce Title. NetCount and
 * Coefficients are stored as given; nothing here computes them.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using CalreRel.Core.Models.Exam;
using MvvmCross.ViewModels;

namespace CalreRel.Core.Models.CalculateScore
{
    public class TryingExamLessonModel:MvxViewModel
    {
        private int _lessonId;
        private string _name;
        private int _tryingExamCategorySectionLessonId;
        private List<LessonCoefficientModel> _coefficients;
        private int _questionCount;
        private int _trueAnswerCount;
        private int _wrongAnswerCount;
        /// <summary>
        /// These two text fields are what input controls bind to; the integer fields behind them
        /// are updated only through the count setters.
        /// </summary>
        private string _trueAnswerCountText;
        private string _wrongAnswerCountText;
        /// <summary>
        /// NetCount is a plain stored value; this class never derives it from the answer counts.
        /// </summary>
        private double _netCount;

        public TryingExamLessonModel()
        {
            
        }

        public int LessonId
        {
            get => _lessonId;
            set
            {
                if (_lessonId == value)
                    return;

                _lessonId = value;
                RaisePropertyChanged(() => LessonId);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                // Title is built from Name, so listeners bound to Title must be told it changed as
                // well.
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
            get => _coefficients;
            set
            {
                if (Equals(_coefficients, value))
                    return;

                _coefficients = value;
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
                // A new question count changes the "(n Soru)" part of Title, so Title is announced
                // too.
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

                _trueAnswerCount = value;
                RaisePropertyChanged(() => TrueAnswerCount);
                RaisePropertyChanged(() => TrueAnswerCount);

                // The sum check uses the stored wrong count. With QuestionCount 20 and 5 wrong
                // answers, 15 true is accepted (20 ≤ 20), but 16 gives 21, so the true count falls
                // back to 0.
                if (_wrongAnswerCount + value <= QuestionCount)
                {
                    _trueAnswerCount = value;
                    RaisePropertyChanged(() => TrueAnswerCount);
                }
                else
                {
                    _trueAnswerCount = 0;
                    RaisePropertyChanged(() => TrueAnswerCount);
                    // The alert from Acr.UserDialogs reports QuestionCount as the allowed maximum.
                    // By this point the rejected count has already been replaced by 0.
                    UserDialogs.Instance.Alert(new AlertConfig
                    {
                        Message = ("Toplam soru sayısı en fazla " + QuestionCount.ToString() + " olabilir."),
                        OkText = "Kapat"
                    });
                    RaisePropertyChanged(() => TrueAnswerCount);
                }
            }
        }

        public int WrongAnswerCount
        {
            get => this._wrongAnswerCount;
            set
            {
                if (_wrongAnswerCount == value)
                    return;

                _wrongAnswerCount = value;
                RaisePropertyChanged(() => WrongAnswerCount);
                RaisePropertyChanged(() => WrongAnswerCount);

                // This mirrors the true-count check: with QuestionCount 10 and 7 true answers, 3
                // wrong is accepted and 4 resets the wrong count to 0.
                if (_trueAnswerCount + value <= QuestionCount)
                {
                    _wrongAnswerCount = value;
                    RaisePropertyChanged(() => WrongAnswerCount);
                }
                else
                {
                    _wrongAnswerCount = 0;
                    RaisePropertyChanged(() => WrongAnswerCount);
                    UserDialogs.Instance.Alert(new AlertConfig
                    {
                        Message = ("Toplam soru sayısı en fazla " + QuestionCount.ToString() + " olabilir."),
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
                if (String.Equals(_trueAnswerCountText, value, StringComparison.Ordinal))
                    return;

                // "0" and an empty string take the same path: the field is shown empty rather than
                // as a zero, and the count becomes 0.
                if (value == "0")
                {
                    _trueAnswerCountText = String.Empty;
                    RaisePropertyChanged(() => TrueAnswerCountText);
                    this.TrueAnswerCount = 0;
                }
                else if (value == string.Empty)
                {
                    _trueAnswerCountText = String.Empty;
                    RaisePropertyChanged(() => TrueAnswerCountText);
                    this.TrueAnswerCount = 0;
                }

                else
                {
                    _trueAnswerCountText = value;
                    RaisePropertyChanged(() => TrueAnswerCountText);
                    // Convert.ToInt32 throws FormatException for non-numeric text such as "abc"
                    // and OverflowException outside the int range. A null string becomes 0.
                    this.TrueAnswerCount = Convert.ToInt32(value);
                }

                RaisePropertyChanged(() => TrueAnswerCountText);
            }
        }

        public string WrongAnswerCountText
        {
            get => _wrongAnswerCountText;
            set
            {
                if (String.Equals(_wrongAnswerCountText, value, StringComparison.Ordinal))
                    return;

                // Same handling as TrueAnswerCountText: "0" or empty clears the field and sets
                // WrongAnswerCount to 0, so a zero is never shown back to the user.
                if (value == "0")
                {
                    _wrongAnswerCountText = String.Empty;
                    RaisePropertyChanged(() => WrongAnswerCountText);
                    this.WrongAnswerCount = 0;
                }
                else if (value == string.Empty)
                {
                    _wrongAnswerCountText = String.Empty;
                    RaisePropertyChanged(() => WrongAnswerCountText);
                    this.WrongAnswerCount = 0;
                }

                else
                {
                    _wrongAnswerCountText = value;
                    RaisePropertyChanged(() => WrongAnswerCountText);
                    // Parsing feeds the WrongAnswerCount setter, which applies the sum limit
                    // against the stored true count.
                    this.WrongAnswerCount = Convert.ToInt32(value);
                }

                RaisePropertyChanged(() => WrongAnswerCountText);
            }
        }

        public double NetCount
        {
            get => _netCount;
            set
            {
                if (_netCount == value)
                    return;

                _netCount = value;
                RaisePropertyChanged(() => NetCount);
            }
        }

        /// <summary>
        /// For Name "Matematik" and QuestionCount 40, this gives "Matematik (40 Soru)". A null Name
        /// counts as empty in string.Join, giving " (40 Soru)".
        /// </summary>
        public string Title => string.Join(" ", Name, "(" + QuestionCount.ToString() + " Soru)");
    }
}

/*
 * Checks optical mark reading on a generated sheet. OptikSheet draws the corners, a QR code and
 * the bubbles into a PNG, and the scanner view's Analyze finds the corners and reads the code.
 * OmrService then maps the marks through a form model whose bounds and answer block repeat the
 * sheet's layout.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core;
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.Test;
using CalreRel.Core.Omr.Views;
using CalreRel.Core.Services.Implementations;
using SkiaSharp;
using Xunit;

namespace CalreRel.Tests.Rules
{
    public class BookTestsRulesTests
    {
        /// <summary>The scanner finds the corners and the code, and OmrService reads one mark a row; a row with two marks stays empty.</summary>
        [Fact]
        public async Task OmrServiceReadsTheMarkedBubblesOfAGeneratedSheet()
        {
            await using var app = await AppOnPhone.Start();   // the test's models are view models: the app's IoC
            // Rows get E, D, nothing, A and C, then one mark each. The fourth row's double mark
            // must read as unanswered, like the empty third row.
            var path = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-optik-rule.png"), "CALREREL-OPTIK-TEST-101",
                "E", "D", "", "AC", "B", "A", "C", "E", "B", "D");
            using var bitmap = SKBitmap.Decode(path);
            var scan = ObnoLixOptikScannerView.Analyze(bitmap);
            Assert.True(scan.IsDetected);
            Assert.Equal("CALREREL-OPTIK-TEST-101", scan.QrResult.Text);

            var test = new TestModel { ChoiceCount = 5, Questions = Enumerable.Range(1, 10).Select(n => new QuestionModel { QuestionNumber = n, CorrectAnswer = "A" }).ToList() };
            test.CreateQuestionOptions(false);
            var form = new OpticalFormModel
            {
                EntityType = QrCodeType.Test, TestModel = test,
                Template = new OpticalFormModel.FormTemplate { SheetBoundsWidth = 400, SheetBoundsHeight = 560 },
                AnswerBlocks = new List<AnswerBlock> { new AnswerBlock { X = 40, Y = 160, Width = 100, Height = 250, Rows = 10, Options = 5 } },
            };
            var p = scan.OpticalFormPoints;
            // The four detected corner points go in the order the scan returned them, along with
            // the scanned bit matrix and the form.
            var read = new OmrService().ReadOpticalForm(scan.BitMatrix, p[0], p[1], p[2], p[3], form, "");

            Assert.Equal("E,D,-,-,B,A,C,E,B,D", string.Join(",", read.TestModel.Questions.Select(q => q.SelectedAnswer ?? "-")));
        }
    }
}

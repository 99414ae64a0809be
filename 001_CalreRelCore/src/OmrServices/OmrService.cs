/*
 * Reads the filled-in bubbles from a binarized answer-sheet image. ReadOpticalForm warps the image
 * into a sheet-aligned grid at twice the template's coordinates, using the four corner markers. It
 * then tightens each answer block's bounds by scanning inward for black edge lines, crops each
 * block and splits it into equal rows, one row per question. Each row is split into equal option
 * columns, and each column is scored by black-pixel ratios. A row where exactly one column
 * qualifies selects the matching lettered option, and the row image is stored on any matching
 * question. The template object is changed in place and returned, and any exception yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core;
using ZXing.Common;
using CalreRel.Core.Models;
using ZXing.Common;
using MatrixUtil = System.Math;

namespace CalreRel.Core.OmrServices
{
    public class OmrService : IOmrService
    {
        /// <summary>
        /// The corner squares are positions in the source image. The template supplies the sheet
        /// layout and also receives the read answers.
        /// </summary>
        public OpticalFormModel ReadOpticalForm(BitMatrix image,Square topLeft,Square topRight,Square bottomLeft,Square bottomRight,OpticalFormModel template,string folder)
        {
            try
            {
                // The transform runs before the blocks are tightened, because OptimizeAnswerBlocks
                // scans the sampled grid and permanently changes the X, Y, Width and Height of the
                // template's answer blocks, which the cropping below then uses.
                var opticalForm = OpticalFormTransForm(image, topLeft, topRight, bottomLeft, bottomRight, template);
                OptimizeAnswerBlocks(template.AnswerBlocks,opticalForm);

                // An option column's index becomes its letter, so column 0 is "A" and column 2 is
                // "C".
                var asciıChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
                // For exams, the numbering runs across all blocks, so if the first block has 10
                // rows, the next block's first row is question 11.
                var questionNumber = 1;
                if (template.EntityType==QrCodeType.Exam)
                {
                foreach (var answerBlock in template.AnswerBlocks)
                {
                    // Block coordinates are in template units, while the sampled grid is twice as
                    // large. For example, a block with X=10 and Width=50 copies grid columns 20 to
                    // 119 into a matrix 100 wide.
                    var boundingForm = new BitMatrix((int)answerBlock.Width*2, (int) answerBlock.Height*2);
                    int x_ = 0, y_ = 0;

                    for (var x = (int)answerBlock.X*2; x < answerBlock.Width*2 + answerBlock.X*2; x++)
                    {
                        for (var y = (int)answerBlock.Y*2; y < answerBlock.Height*2 + answerBlock.Y*2; y++)
                        {
                            boundingForm[x_, y_] = opticalForm[x, y];
                            y_ += 1;
                        }

                        x_ += 1;
                        y_ = 0;
                    }

                    var croppedBlocks = SliceOsMarkBlock(boundingForm, answerBlock.Rows);
                    foreach (var croppedBlock in croppedBlocks)
                    {
                        // If scoring throws, it returns null, so scores.Any then throws and the
                        // outer catch returns null for the whole form.
                        var scores = getBinaryMaskedScore(croppedBlock, answerBlock.Options);
                        var question = template.TestModel.Questions.FirstOrDefault(c => c.QuestionNumber == questionNumber);
                        if (question!=null)
                        {
                            if (scores.Any(z => z.IsTrue))
                            {
                                // FindIndex finds the single column flagged by
                                // getBinaryMaskedScore, which flags at most one column.
                                var ans = asciıChars[scores.ToList().FindIndex(x1 => x1.IsTrue)].ToString();
                                question?.OptionGroup.Options.FirstOrDefault(c => c.OptionText == ans)?.SelectOption();
                            }
                            // The row image is stored even when no option was selected, so blank
                            // or ambiguous rows can still be shown.
                            question.RowImage = croppedBlock.GetImageSource();
                        }

                        // The number advances even when no question matches, so numbers follow the
                        // physical row order.
                        questionNumber++;
                    }
                }
                }

                if (template.EntityType==QrCodeType.OnlineExam||
                     template.EntityType==QrCodeType.ReadingExam){
                    // In these exam types, each answer block is matched to a section by its
                    // position: block 0 to Sections[0], and so on. If there are more blocks than
                    // sections, the indexer throws and the method returns null.
                    int sectionIndex = 0;
                    foreach (var answerBlock in template.AnswerBlocks)
                    {
                        var boundingForm = new BitMatrix((int) answerBlock.Width*2,(int) answerBlock.Height*2);
                        int x_ = 0, y_ = 0;

                        for (var x = (int) answerBlock.X*2; x < answerBlock.Width*2 + answerBlock.X*2; x++)
                        {
                            for (var y = (int) answerBlock.Y*2; y < answerBlock.Height*2 + answerBlock.Y*2; y++)
                            {
                                boundingForm[x_, y_] = opticalForm[x, y];
                                y_ += 1;
                            }

                            x_ += 1;
                            y_ = 0;
                        }

                        var croppedBlocks = SliceOsMarkBlock(boundingForm, answerBlock.Rows);
                        foreach (var croppedBlock in croppedBlocks)
                        {
                            var section = template.TryingExamModel.Sections[sectionIndex];

                           
                            // Rows are matched on the question's number inside its section, not on
                            // an overall number.
                            var question = section?.Questions.FirstOrDefault(c => c.SectionQuestionNumber == questionNumber);
                            if (question!=null)
                            {
                                // Unlike the exam branch, rows that have no matching question are
                                // not scored here.
                                var scores = getBinaryMaskedScore(croppedBlock, answerBlock.Options);
                                if (scores.Any(z => z.IsTrue))
                                {
                                    var ans = asciıChars[scores.ToList().FindIndex(x1 => x1.IsTrue)].ToString();
                                    question?.OptionGroup.Options.FirstOrDefault(c => c.OptionText == ans)?.SelectOption();
                                }

                                question.RowImage = croppedBlock.GetImageSource();
                            }

                            questionNumber++;

                        }

                        sectionIndex++;
                        // Numbering restarts at 1 for each block, because each block is a new
                        // section.
                        questionNumber = 1;
                    }
                }

                return template;
            }
            catch (Exception e)
            {
                // Callers must treat null as an unreadable form, whether the failure came from the
                // transform, the cropping or the model lookups.
                return null;
            }
        }

       

        /// <summary>
        /// Each edge of each block moves inward while a scan line along that edge has more black
        /// pixels than the block's size in template units, which is half the doubled scan length.
        /// For example, with Width=50 the top scan covers 100 pixels, and more than 50 black pixels
        /// counts as a printed border.
        /// </summary>
        private void OptimizeAnswerBlocks(List<AnswerBlock> answerBlocks,BitMatrix opticalFormBits)
        {
            foreach (var answerBlock in answerBlocks)
            {
                var widthSize = answerBlock.Width*2;
                var heightSize = (int) answerBlock.Height*2;

                // Starting at twice the width makes sure the loop runs at least once. Each black
                // top line moves the top down one unit and shrinks the height to match.
                while (widthSize>answerBlock.Width)
                {
                    widthSize=GetBlackCountYSize(opticalFormBits,new Square()
                    {
                        X =(int) answerBlock.X*2,
                        Width = (int)answerBlock.Width*2+(int) answerBlock.X*2,
                        Y = (int) answerBlock.Y*2,
                        Height = 1
                    });

                    if (widthSize>answerBlock.Width)
                    {
                        answerBlock.Y = answerBlock.Y + 1;
                        answerBlock.Height = answerBlock.Height - 1;
                    }
                }

                
                // The same scan runs down the left column, moving X right while that column is
                // mostly black.
                while (heightSize>(int) answerBlock.Height)
                {
                    heightSize=GetBlackCountXSize(opticalFormBits,new Square()
                    {
                        X =(int) answerBlock.X*2,
                        Width =1,
                        Y = (int) answerBlock.Y*2,
                        Height = (int) answerBlock.Y*2+(int) answerBlock.Height*2
                    });

                    if (heightSize>(int) answerBlock.Height)
                    {
                        answerBlock.X = answerBlock.X + 1;
                        answerBlock.Width = answerBlock.Width - 1;
                    }
                }

                // The bottom edge is scanned at (Y+Height)*2. Height drops after every scan,
                // including the last one that falls below the threshold, so the bottom always
                // moves up at least one unit.
                widthSize = answerBlock.Width*2;
                while (widthSize>answerBlock.Width)
                {
                    if (widthSize>answerBlock.Width)
                    {
                        widthSize=GetBlackCountYSize(opticalFormBits,new Square()
                        {
                            X =(int) answerBlock.X*2,
                            Width = (int)answerBlock.Width*2+(int) answerBlock.X*2,
                            Y = (int) answerBlock.Y*2+(int) answerBlock.Height*2,
                            Height = 1
                        });

                        answerBlock.Height = answerBlock.Height - 1;
                    }
                }

                // The right edge is scanned at (X+Width)*2 the same way, and Width drops by at
                // least one unit.
                heightSize = (int) answerBlock.Height*2;
                while (heightSize>(int) answerBlock.Height)
                {
                    if (heightSize>(int) answerBlock.Height)
                    {
                        heightSize=GetBlackCountXSize(opticalFormBits,new Square()
                        {
                            X =(int) answerBlock.X*2+(int) answerBlock.Width*2,
                            Width =1,
                            Y = (int) answerBlock.Y*2,
                            Height = (int) answerBlock.Y*2+(int) answerBlock.Height*2
                        });

                        answerBlock.Width = answerBlock.Width - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the set pixels on row square.Y. Here square.Width is the end column (exclusive),
        /// not a length, so it runs from X up to Width minus one.
        /// </summary>
        private int GetBlackCountYSize(BitMatrix matrix,Square square)
        {
            int toplam = 0;

            for (int t = square.X; t <square.Width; t++)
            {
                if (matrix[t,square.Y])
                {
                    toplam += 1;
                }
            }

            return toplam;
        }

        /// <summary>
        /// Counts the set pixels down column square.X. Here square.Height is the end row
        /// (exclusive), not a length.
        /// </summary>
        private int GetBlackCountXSize(BitMatrix matrix,Square square)
        {
            int toplam = 0;

            for (int t = square.Y; t <square.Height; t++)
            {
                if (matrix[square.X,t])
                {
                    toplam += 1;
                }
            }

            return toplam;
        }

        private BitMatrix OpticalFormTransForm(BitMatrix image,Square topLeft,Square topRight,Square bottomLeft,Square bottomRight,OpticalFormModel template)
        {
            // The output grid is twice the template's sheet bounds, so every template coordinate
            // is doubled when read from the result.
            var transform = CreateOpticalFormTransform(topLeft, topRight, bottomLeft,
                                             bottomRight, template.Template.SheetBoundsWidth*2, template.Template.SheetBoundsHeight*2);

            
            var bits = sampleGrid(image, transform, 1,template);

            return bits;
        }

        /// <summary>
        /// The transform maps output-grid corners to image corners, which is the direction the grid
        /// sampler expects. When height exceeds width, the corners map directly: top-left to (0,0)
        /// and bottom-right to (w,h). Otherwise they map a quarter turn round: top-right to (0,0),
        /// bottom-right to (w,0), bottom-left to (w,h) and top-left to (0,h).
        /// </summary>
        private PerspectiveTransform CreateOpticalFormTransform(Square topLeft,Square topRight,Square bottomLeft,Square bottomRight,int imageWidth,int imageHeight)
        {
            if (imageHeight>imageWidth)
            {
                return ZXing.Common.PerspectiveTransform.quadrilateralToQuadrilateral(
                    0.0F, 0.0F,imageWidth, 0.0F, imageWidth, imageHeight, 0.0F,imageHeight, topLeft.X, topLeft.Y, topRight.X,
                    topRight.Y,
                    bottomRight.X, bottomRight.Y, bottomLeft.X, bottomLeft.Y);
            }
            else
            {
                return PerspectiveTransform.quadrilateralToQuadrilateral(
                    0.0F, 0.0F,imageWidth, 0.0F, imageWidth, imageHeight, 0.0F,imageHeight, topRight.X, topRight.Y,
                    bottomRight.X,
                    bottomRight.Y, bottomLeft.X, bottomLeft.Y, topLeft.X, topLeft.Y);
            }
        }

        private static BitMatrix sampleGrid(BitMatrix image,PerspectiveTransform transform,int dimension,OpticalFormModel template)
        {
            var sampler = GridSampler.Instance;
            // These dimensions must equal the ones given to CreateOpticalFormTransform, or the
            // grid and the transform will not line up.
            return sampler.sampleGrid(image, template.Template.SheetBoundsWidth*2, template.Template.SheetBoundsHeight*2, transform);
        }

        /// <summary>
        /// Splits a row into markCount columns of equal width. The width uses integer division, so
        /// any leftover pixels at the right are skipped. With markCount 0, an empty array is
        /// returned.
        /// </summary>
        private AnswerTemp[] getBinaryMaskedScore(BitMatrix slice, int markCount)
        {
            try
            {
                var ansString = "";
                var scores = new AnswerTemp[markCount];

                List<BitMatrix> binaryMasked = new List<BitMatrix>();
                for (int i = 0; i < markCount; i++)
                {
                    var markLines = new List<AnswerRowModel>();
                    int size = slice.Width / markCount;
                    var boundingForm = new BitMatrix(size, slice.Height);
                    #region Optik form blok tarama

                    // Each pixel row of the cell records its first and last black x and its black
                    // count. Rows with no black are dropped.
                    for (int height = 0; height < slice.Height; height++)
                    {
                        var column = new AnswerRowModel();
                        column.Y = height;
                        column.TotalBlack = 0;
                        column.TotalSize = size;
                        int boundingHeight = 0;
                        bool isStart = true;
                        for (int width = (i * size); width < (i * size) + size; width++)
                        {
                            boundingForm[boundingHeight, height] = slice[width, height];
                            if (slice[width, height])
                            {
                                if (isStart)
                                {
                                    column.StartX = width;
                                    isStart = false;
                                }
                                else
                                {
                                    column.EndX = width;
                                }

                                column.TotalBlack++;
                            }

                            boundingHeight += 1;
                        }

                        if (column.TotalBlack != 0)
                        {
                            markLines.Add(column);
                        }
                    }

                    #endregion

                    var totalBlack = markLines.Sum(x => x.TotalBlack);
                    scores[i] = new AnswerTemp()
                    {
                        TotalBytes = size * slice.Height,
                        TotalBlack = totalBlack
                    };
                    // The row with the most black must span more than 8 pixels. Otherwise the cell
                    // counts as empty, with a ratio of 0, so specks and thin lines are ignored.
                    var maxRow = markLines.OrderByDescending(x => x.TotalBlack).FirstOrDefault();
                    if (maxRow != null && (maxRow.EndX - maxRow.StartX) > (8))
                    {
                        // Only rows whose black span is wider than 3 pixels feed the ratio. If
                        // none remain, Ratio is left as the object's initial value.
                        markLines =
                            markLines.Where(x => x.EndX > x.StartX && ((x.EndX - x.StartX) > (3))).ToList();
                        if (markLines.Count > 0)
                        {
                            var allPiexels = markLines.Sum(x => (x.EndX - x.StartX));
                            totalBlack = markLines.Sum(x => x.TotalBlack);
                            // The ratio compares black pixels with the sum of the spans, and a
                            // span leaves out one endpoint, so it can go above 100. A solid row
                            // from x=10 to x=19 has 10 black pixels over a span of 9, which is
                            // about 111.
                            scores[i].Ratio = 100.0 * totalBlack / allPiexels;
                        }
                    }
                    else
                    {
                        scores[i].Ratio = 0;
                    }

                    binaryMasked.Add(boundingForm);
                }


                // A column qualifies when its ratio is above 70 and more than 20% of the whole
                // cell is black. For example, 50 black pixels in a 20×10 cell is 25%. If two or
                // more columns qualify, none is flagged, and the question is left unanswered.
                var selects = scores.ToList().Where(x => x.Ratio > 70 && (100.0 * x.TotalBlack / x.TotalBytes) > 20);
                    if (selects.Count()==1)
                    {
                        selects.FirstOrDefault().IsTrue = true;
                    }

                foreach (var score in scores)
                {
                    score.TempText = ansString;
                }

               

                return scores;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Counts every set pixel in the whole matrix.
        /// </summary>
        private int GetBlackSize(BitMatrix matrix)
        {
            var blackSize = 0;
            for (var width = 0; width < matrix.Width; width++)
            {
                for (var height = 0; height < matrix.Height; height++)
                {
                    if (matrix[width,height])
                        {
                            blackSize++;
                        }
                }
            }

            return blackSize;
        }

        /// <summary>
        /// Cuts a block into equal horizontal strips of Height/slices rows each, using integer
        /// division. Each strip starts at the rounded value of index×Height/slices. With Height 95
        /// and 10 slices, strips are 9 rows high, and strip 3 starts at Math.Round(28.5), which is
        /// 28 under round-half-to-even.
        /// </summary>
        private static List<BitMatrix> SliceOsMarkBlock(BitMatrix croppedBlock,int slices)
        {
            var answersInBlock = new List<BitMatrix>();

            for (var durum = 0; durum < slices; durum++)
            {
                var lineHeight = (croppedBlock.Height / slices);

                var line = new BitMatrix(croppedBlock.Width, lineHeight);

                for (var x = 0; x < croppedBlock.Width; x++)
                {
                    // This start row does not depend on x. It is recomputed for each column, and
                    // every column gives the same value.
                    var routeLine = (int) MatrixUtil.Round(((double) durum * croppedBlock.Height) / (slices));
                    var routeHeight = 0;
                    for (int y = routeLine; y < lineHeight + routeLine; y++)
                    {
                        line[x, routeHeight] = croppedBlock[x, y];
                        routeHeight++;
                    }
                }

                answersInBlock.Add(line);
            }

            return answersInBlock;
        }
    }
}

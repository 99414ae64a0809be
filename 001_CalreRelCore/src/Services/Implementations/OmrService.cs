/*
 * Reads the marked answers from a photographed optical form. ReadOpticalForm warps the image into
 * a flat grid at two pixels per template unit using the four corner squares. It then trims the
 * template's answer blocks in place against that grid, crops each block, cuts it into one strip
 * per question row and scores each strip column by column to find a single filled bubble. The
 * winning column's letter selects the matching option on the template's question models. Numbering
 * runs across all blocks for exam forms and restarts per section for booklet forms. The template
 * passed in is also the result, and any exception makes the whole read return null.
 */
using CalreRel.Core.AppContext;
using CalreRel.Core.Models.Exam;
using CalreRel.Core.Models.MobilOptik;
using CalreRel.Core.Models.OnlineExam;
using CalreRel.Core.Models.Options;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core;
using ZXing.Common;
using CalreRel.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ZXing.Common;

namespace CalreRel.Core.Services.Implementations
{
    public class OmrService : IOmrService
    {
        /// <summary>
        /// Pixels by which the template-free OpticalFormTransForm pushes each corner square outward
        /// before sampling.
        /// </summary>
        const int extend = 40;
        /// <summary>
        /// Returns the same template with options selected, or null if anything throws.
        /// OptimizeAnswerBlocks moves and shrinks the template's blocks, so reading the same
        /// template twice trims them again.
        /// </summary>
        public OpticalFormModel ReadOpticalForm(BitMatrix image, Square topLeft, Square topRight, Square bottomLeft, Square bottomRight, OpticalFormModel template, string folder)
        {
            try
            {
                // The sampled grid is SheetBoundsWidth*2 by SheetBoundsHeight*2, which is why
                // every block coordinate below is doubled to reach its pixel.
                var opticalFormBits = OpticalFormTransForm(image, topLeft, topRight, bottomLeft, bottomRight, template);
                // This must run before cropping, because it changes the block bounds that the
                // loops below read.
                OptimizeAnswerBlocks(template.AnswerBlocks, opticalFormBits);
                // A column index picks the option letter: column 0 is A and column 2 is C.
                var alfabe = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
                // Exam forms never reset this counter. A 10-row block that follows a 20-row block
                // therefore covers questions 21 to 30.
                var questionNumber = 1;
                if (template.EntityType == QrCodeType.SINAV)
                {
                    foreach (var answerBlock in template.AnswerBlocks)
                    {
                        // Copies the block's doubled rectangle out of the grid. Here i walks
                        // columns and j walks rows, while ipos and jpos start again at the crop's
                        // own origin.
                        var croppedBlock = new BitMatrix((int)answerBlock.Width * 2, (int)answerBlock.Height * 2);
                        int ipos = 0, jpos = 0;
                        for (int i = (int)answerBlock.X * 2; i < (answerBlock.Width * 2 + (answerBlock.X * 2)); i++)
                        {
                            for (int j = (int)answerBlock.Y * 2; j < (answerBlock.Height * 2 + (answerBlock.Y * 2)); j++)
                            {
                                croppedBlock[ipos, jpos] = opticalFormBits[i, j];
                                jpos++;
                            }
                            ipos++;
                            jpos = 0;
                        }

                        // One strip per block row, top to bottom, each holding one question's
                        // bubbles.
                        var bits = SliceOsMarkBlock(croppedBlock, answerBlock.Rows);

                        foreach (var block in bits)
                        {
                            // At most one entry comes back with IsTrue set. When no column or more
                            // than one column looks filled, none is flagged and the question stays
                            // unselected.
                            var maskedScore = this.getBinaryMaskedScore(block, answerBlock.Options);
                            // Strips with no matching question still advance the counter below.
                            var question = template.TestModel.Questions.FirstOrDefault(c => c.QuestionNumber == questionNumber);
                            if (question != null)
                            {
                                if (maskedScore.Any(z => z.IsTrue))
                                {
                                    var ans = alfabe[maskedScore.ToList().FindIndex(x1 => x1.IsTrue)].ToString();
                                    // Picks the option whose text equals the letter; if no option
                                    // text matches, nothing is selected.
                                    var csmOption = question?.OptionGroup.Options.FirstOrDefault(c => c.OptionText == ans);
                                    csmOption?.SelectOption();
                                }

                                // Keeps the strip's picture on the question when the setting asks
                                // for it.
                                if (AppContext.Settings.ShowOpticImages)
                                    question.RowImage = block.GetImageSource();
                            }

                            questionNumber++;
                        }
                    }
                }
                if (template.EntityType == QrCodeType.KITAPCIK || template.EntityType == QrCodeType.OD)
                {
                    var blockIndex = 0;
                    foreach (var answerBlock in template.AnswerBlocks)
                    {
                        var croppedBlock = new BitMatrix((int)answerBlock.Width * 2, (int)answerBlock.Height * 2);
                        int ipos = 0, jpos = 0;
                        for (int i = (int)answerBlock.X * 2; i < (answerBlock.Width * 2 + (answerBlock.X * 2)); i++)
                        {
                            for (int j = (int)answerBlock.Y * 2; j < (answerBlock.Height * 2 + (answerBlock.Y * 2)); j++)
                            {
                                croppedBlock[ipos, jpos] = opticalFormBits[i, j];
                                jpos++;
                            }
                            ipos++;
                            jpos = 0;
                        }

                        // Numbering restarts at 1 whenever the block id changes, so consecutive
                        // blocks that share an id continue one section. A first block with id 0
                        // just keeps the starting 1.
                        if (blockIndex != answerBlock.BlockId)
                            questionNumber = 1;

                        blockIndex = answerBlock.BlockId;

                        var bits = SliceOsMarkBlock(croppedBlock, answerBlock.Rows);

                        foreach (var block in bits)
                        {
                            // The block id is used directly as the index into Sections.
                            var section = template.TryingExamModel.Sections[answerBlock.BlockId];
                            var question = section?.Questions.FirstOrDefault(c => c.SectionQuestionNumber == questionNumber);

                            if (question != null)
                            {
                                var maskedScore = getBinaryMaskedScore(block, answerBlock.Options).ToArray();
                                if (maskedScore.Any(z => z.IsTrue))
                                {
                                    var ans = alfabe[maskedScore.ToList().FindIndex(x1 => x1.IsTrue)].ToString();
                                    var csmOption = question?.OptionGroup.Options.FirstOrDefault(c => c.OptionText == ans);
                                    csmOption?.SelectOption();
                                }


                                if (AppContext.Settings.ShowOpticImages)
                                    question.RowImage = block.GetImageSource();
                            }

                            questionNumber++;
                        }
                    }
                }
                return template;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Moves each block's edges inward one template unit at a time while the edge line in the
        /// grid is more than half black, so solid borders drop out of the crop. A top row of
        /// 2*Width pixels counts as mostly black above Width set bits, and a left column of
        /// 2*Height pixels above Height. Each size variable starts at twice its limit so that its
        /// loop runs at least once.
        /// </summary>
        private void OptimizeAnswerBlocks(List<AnswerBlock> answerBlocks, BitMatrix opticalFormBits)
        {
            foreach (var answerBlock in answerBlocks)
            {
                var sizeY = answerBlock.Width * 2;
                // Top edge: each step moves Y down one unit (two pixel rows) and reduces Height by
                // one, so Y+Height, the bottom, stays put.
                while (sizeY > answerBlock.Width)
                {
                    sizeY = this.GetBlackCountYSize(opticalFormBits, new Square
                    {
                        X = (int)answerBlock.X * 2,
                        Width = ((int)answerBlock.Width * 2 + ((int)answerBlock.X * 2)),
                        Y = (int)answerBlock.Y * 2,
                        Height = 1
                    });
                    if (sizeY > answerBlock.Width)
                    {
                        answerBlock.Y = answerBlock.Y + 1;
                        answerBlock.Height = answerBlock.Height - 1;
                    }
                }

                // Left edge: X moves right and Width shrinks by the same unit, which keeps the
                // right edge fixed.
                var sizeX = (int)answerBlock.Height * 2;

                while (sizeX > (int)answerBlock.Height)
                {
                    sizeX = this.GetBlackCountXSize(opticalFormBits, new Square
                    {
                        X = (int)answerBlock.X * 2,
                        Width = 1,
                        Y = (int)answerBlock.Y * 2,
                        Height = ((int)answerBlock.Y * 2 + ((int)answerBlock.Height * 2))
                    });
                    if (sizeX > (int)answerBlock.Height)
                    {
                        answerBlock.X = answerBlock.X + 1;
                        answerBlock.Width = answerBlock.Width - 1;
                    }
                }

                // Bottom edge: the row just below the block is tested, and Height drops by one on
                // every pass. That includes the pass that finds the row clear, so the bottom
                // always loses at least one unit.
                var sizeYbottom = answerBlock.Width * 2;
                while (sizeYbottom > answerBlock.Width)
                {
                    if (sizeYbottom > answerBlock.Width)
                    {
                        sizeYbottom = this.GetBlackCountYSize(opticalFormBits, new Square
                        {
                            X = (int)answerBlock.X * 2,
                            Width = ((int)answerBlock.Width * 2 + ((int)answerBlock.X * 2)),
                            Y = (int)answerBlock.Y * 2 + (int)answerBlock.Height * 2,
                            Height = 1
                        });
                        answerBlock.Height = answerBlock.Height - 1;
                    }
                }

                // Right edge: the column just past the block is tested, and Width drops on every
                // pass, including the last.
                var sizeXright = (int)answerBlock.Height * 2;

                while (sizeXright > (int)answerBlock.Height)
                {
                    if (sizeXright > (int)answerBlock.Height)
                    {
                        sizeXright = this.GetBlackCountXSize(opticalFormBits, new Square
                        {
                            X = (int)answerBlock.X * 2 + (int)answerBlock.Width * 2,
                            Width = 1,
                            Y = (int)answerBlock.Y * 2,
                            Height = ((int)answerBlock.Y * 2 + ((int)answerBlock.Height * 2))
                        });
                        answerBlock.Width = answerBlock.Width - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Counts set bits on row square.Y from x = square.X up to, but not including,
        /// square.Width. Callers pass the end x in Width, not a width.
        /// </summary>
        private int GetBlackCountYSize(BitMatrix matrix, Square square)
        {
            var res = 0;
            for (int i = square.X; i < square.Width; i++)
            {
                if (matrix[i, square.Y])
                {
                    res++;
                }
            }
            return res;
        }

        /// <summary>
        /// Column counterpart: counts set bits in column square.X from y = square.Y up to the end y
        /// held in square.Height.
        /// </summary>
        private int GetBlackCountXSize(BitMatrix matrix, Square square)
        {
            var res = 0;
            for (int i = square.Y; i < square.Height; i++)
            {
                if (matrix[square.X, i])
                {
                    res++;
                }
            }
            return res;
        }

        /// <summary>
        /// Maps the four corner squares onto a grid twice the template's sheet size, the pixel
        /// scale that ReadOpticalForm's block coordinates assume.
        /// </summary>
        public BitMatrix OpticalFormTransForm(BitMatrix image, Square topLeft, Square topRight, Square bottomLeft, Square bottomRight, OpticalFormModel template)
        {
            var transform = CreateOpticalFormTransform(topLeft, topRight, bottomLeft, bottomRight, template.Template.SheetBoundsWidth * 2, template.Template.SheetBoundsHeight * 2);
            var sampled = sampleGrid(image, transform, 1, template);
            return sampled;
        }

        /// <summary>
        /// The output size is the topLeft-to-topRight and topLeft-to-bottomLeft distance plus
        /// extend, while each corner is pushed extend pixels outward. For corners at x 100 and 900,
        /// the width is 800 and the corners become 60 and 940. That 880-pixel span is then sampled
        /// into 840 columns.
        /// </summary>
        public BitMatrix OpticalFormTransForm(BitMatrix image, Square topLeft, Square topRight, Square bottomLeft, Square bottomRight)
        {
            var width = topRight.X - topLeft.X;
            var height = bottomLeft.Y - topLeft.Y;

            //extending square
            topLeft.X = topLeft.X - extend;
            topLeft.Y = topLeft.Y - extend;

            topRight.X = topRight.X + extend;
            topRight.Y = topRight.Y - extend;

            bottomLeft.X = bottomLeft.X - extend;
            bottomLeft.Y = bottomLeft.Y + extend;

            bottomRight.X = bottomRight.X + extend;
            bottomRight.Y = bottomRight.Y + extend;



            var transform = CreateOpticalFormTransform(topLeft, topRight, bottomLeft, bottomRight, width + extend, height + extend);
            var sampled = sampleGrid(image, transform, 1, width + extend, height + extend);
            return sampled;
        }


        /// <summary>
        /// Builds a ZXing perspective transform from the output rectangle
        /// (0,0)-(imageWidth,imageHeight) to the quadrilateral of corner points. GridSampler uses
        /// it to find the image point behind each output pixel.
        /// </summary>
        private PerspectiveTransform CreateOpticalFormTransform(Square topLeft, Square topRight, Square bottomLeft, Square bottomRight, int imageWidth, int imageHeight)
        {
            // A taller-than-wide output keeps the corners in order. Otherwise, including a square
            // output, the corner list is rotated by one: the rectangle's top-left samples near
            // topRight, so the result is turned a quarter turn against the marker layout.
            if (imageHeight > imageWidth)
            {

                var result = PerspectiveTransform.quadrilateralToQuadrilateral(
                    0.0f,
                    0.0f,
                    imageWidth,
                    0.0f,
                    imageWidth,
                    imageHeight,
                    0.0f,
                    imageHeight,
                    topLeft.X,
                    topLeft.Y,
                    topRight.X,
                    topRight.Y,
                    bottomRight.X,
                    bottomRight.Y,
                    bottomLeft.X,
                    bottomLeft.Y);
                return result;

            }

            return PerspectiveTransform.quadrilateralToQuadrilateral(
                0.0f,
                0.0f,
                imageWidth,
                0.0f,
                imageWidth,
                imageHeight,
                0.0f,
                imageHeight,
                topRight.X,
                topRight.Y,
                bottomRight.X,
                bottomRight.Y,
                bottomLeft.X,
                bottomLeft.Y,
                topLeft.X,
                topLeft.Y

                );

        }

        /// <summary>
        /// The size equals the doubled sheet bounds that OpticalFormTransForm gave the transform's
        /// rectangle.
        /// </summary>
        private static BitMatrix sampleGrid(BitMatrix image, PerspectiveTransform transform, int dimension, OpticalFormModel template)
        {
            var sampler = GridSampler.Instance;

            var result = sampler.sampleGrid(image, template.Template.SheetBoundsWidth * 2, template.Template.SheetBoundsHeight * 2, transform);

            return result;
        }
        private static BitMatrix sampleGrid(BitMatrix image, PerspectiveTransform transform, int dimension, int imageWidth, int imageHeight)
        {
            var sampler = GridSampler.Instance;

            var result = sampler.sampleGrid(image, imageWidth, imageHeight, transform);

            return result;
        }

        /// <summary>
        /// Splits one question strip into markCount equal-width columns, one per option, and rates
        /// how filled each column is. For every pixel row it records the black count and the first
        /// and last black x. A column's Ratio is black pixels per pixel of those spans, counted
        /// only over rows spanning more than 3 pixels. It is computed only when the blackest row
        /// spans more than 8 pixels, and is otherwise 0.
        /// </summary>
        private AnswerTemp[] getBinaryMaskedScore(BitMatrix slice, int markCount)
        {
            try
            {
                var tempText = "";
                var result = new AnswerTemp[markCount];
                var markBitMaps = new List<BitMatrix>();

                for (int a = 0; a < markCount; a++)
                {
                    var rows = new List<AnswerRowModel>();
                    //cropped rows to cropped columns
                    var width = slice.Width / markCount;
                    var markBitMap = new BitMatrix(width, slice.Height);

                    for (int y = 0; y < slice.Height; y++)
                    {
                        var row = new AnswerRowModel();
                        row.Y = y;
                        row.TotalBlack = 0;
                        row.TotalSize = width;
                        var xi = 0;
                        // StartX is the first black x and EndX the last black x after it, both in
                        // strip coordinates. A row with a single black pixel never sets EndX.
                        var isStart = true;

                        for (var x = a * width; x < ((a * width) + width); x++)
                        {
                            markBitMap[xi, y] = slice[x, y];
                            if (slice[x, y])
                            {
                                if (isStart)
                                {
                                    row.StartX = x;
                                    isStart = false;
                                }
                                else
                                {
                                    row.EndX = x;
                                }

                                row.TotalBlack++;
                            }
                            xi++;
                        }

                        if (row.TotalBlack != 0)
                            rows.Add(row);
                    }

                    var totalBlack = rows.Sum(x => x.TotalBlack);

                    result[a] = new AnswerTemp
                    {
                        TotalBytes = slice.Height * width,
                        TotalBlack = totalBlack,
                    };

                    // The blackest row must span more than 8 pixels, which rejects columns that
                    // hold only small specks.
                    var maxRow = rows.OrderByDescending(x => x.TotalBlack).FirstOrDefault();

                    if (maxRow != null && maxRow.EndX - maxRow.StartX > 8)
                    {
                        rows = rows.Where(x => x.EndX > x.StartX && (x.EndX - x.StartX) > 3).ToList();
                        if (rows.Count > 0)
                        {

                            var totalPixel = rows.Sum(x => x.EndX - x.StartX);
                            totalBlack = rows.Sum(x => x.TotalBlack);


                            // Black pixels are counted inclusively, but a span is EndX-StartX. Two
                            // solid rows from x 5 to 15 therefore give 100*22/20 = 110.
                            result[a].Ratio = ((double)(100 * totalBlack)) / totalPixel;
                        }
                    }
                    else
                        result[a].Ratio = 0;

                    markBitMaps.Add(markBitMap);
                }

                // A column is a mark when its Ratio exceeds 70 and more than 20% of its whole area
                // is black; for example, 90 black pixels in a 20x20 column is 22.5%. A column is
                // flagged only when exactly one column passes, so blank rows and double-marked
                // rows both give no answer.
                var rightMarkCount = result.Where(x => x.Ratio > 70 && ((double)(100 * x.TotalBlack) / x.TotalBytes) > 20).ToList();
                if (rightMarkCount.Count == 1)
                    rightMarkCount.FirstOrDefault().IsTrue = true;

                foreach (var item in result)
                {
                    item.TempText = tempText;
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }


        private int GetBlackSize(BitMatrix matrix)
        {
            var res = 0;
            for (int x = 0; x < matrix.Width; x++)
            {
                for (int y = 0; y < matrix.Height; y++)
                {
                    if (matrix[x, y])
                    {
                        res++;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Cuts the block into horizontal strips, each Height/slices rows tall, starting at the
        /// rounded offset block*Height/slices. For a height of 101 and 4 slices, each strip is 25
        /// rows and starts at 0, 25, 50 and 76: 50.5 rounds to the even 50, and 75.75 rounds to 76.
        /// </summary>
        private static List<BitMatrix> SliceOsMarkBlock(BitMatrix croppedBlock, int slices)
        {
            var result = new List<BitMatrix>();
            for (int block = 0; block < slices; block++)
            {
                var height = croppedBlock.Height / slices;
                var markBlock = new BitMatrix(croppedBlock.Width, height);

                for (int x = 0; x < croppedBlock.Width; x++)
                {
                    var startHeight = (int)Math.Round(((double)block) * croppedBlock.Height / slices);
                    var pos = 0;
                    for (int y = startHeight; y < (height + startHeight); y++)
                    {
                        markBlock[x, pos] = croppedBlock[x, y];
                        pos++;
                    }
                }
                result.Add(markBlock);
            }
            return result;
        }
    }
}

/*
 * Builds WPF 3D models of a tube cut to meet a round tube at an angle, plus flat unrolled outlines
 * of both parts. The constructor uses viewRT and viewCT to choose which parts to build. It adds
 * the 3D meshes to Model and the flat black meshes to UnfoldedModel, and when sendToSignLab is set
 * it passes the flat outlines to createBatchFile, which writes a Lua script. finalXMax must be set
 * before the unfolded methods run, because they read it to place the two outlines side by side;
 * they in turn raise finalYMax, and getFinalX and getFinalY return both values for sizing a
 * canvas. Every mesh except the flat surface is built from 360 point pairs, one per degree, and in
 * the unfolded meshes the outline points sit at odd positions, which createBatchFile relies on.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using System.IO;

namespace CustomHelix.Shapes
{
    public class TubeCut
    {
        /// <summary>
        /// angleOfInt is taken in degrees; each create method converts its own copy to radians.
        /// Both models are built here, so the properties are set once construction finishes.
        /// </summary>
        public TubeCut(double cTDiameter, double cTWallDepth, double angleOfInt, double rTDiameter, bool intSurface, bool viewRT, bool viewCT, bool sendToSignLab)
        {
            Model3DGroup model = new Model3DGroup();
            Model3DGroup unfoldedModel = new Model3DGroup();
            GeometryModel3D recUnfoldedModel = new GeometryModel3D();
            GeometryModel3D cutUnfoldedModel = new GeometryModel3D();
            // Reset before the width is summed, because createUnfoldedRecTube and
            // createUnfoldedCutTube read finalXMax and raise finalYMax.
            finalXMax = 0;
            finalYMax = 0;

            // Example with cTDiameter = 2: RT alone gives 1, CT alone gives π ≈ 3.1416, and both
            // give 1 + 3.1416 + 0.1 = 4.2416, the 0.1 being the gap between the two outlines.
            if (viewRT)
            {
                finalXMax += cTDiameter / 2;
            }
            if (viewCT)
            {
                finalXMax += (Math.PI * cTDiameter) / 2; 
            }

            if (viewCT & viewRT)
            {
                finalXMax += 0.1;
            }
            
            if (viewRT)
            {
                // With intSurface the round tube is shown as a flat plane at x = 0 instead of a
                // cylinder, and createCutTube ends its cut on that plane.
                if (intSurface)
                {
                    GeometryModel3D recSurface = createRecSurface(cTDiameter, cTWallDepth, angleOfInt, rTDiameter, intSurface, viewRT, viewCT);
                    model.Children.Add(recSurface);
                }
                else
                {
                    GeometryModel3D recTube = createRecTube(cTDiameter, cTWallDepth, angleOfInt, rTDiameter, intSurface, viewRT, viewCT);
                    model.Children.Add(recTube);
                }
                // finalXMax is already final at this point, and createUnfoldedRecTube subtracts
                // the 0.1 gap from it to place the ellipse.
                recUnfoldedModel = createUnfoldedRecTube(cTDiameter, cTWallDepth, angleOfInt, rTDiameter, intSurface, viewRT, viewCT, sendToSignLab);
                unfoldedModel.Children.Add(recUnfoldedModel);
            }
            if (viewCT)
            {
                GeometryModel3D cutTube = createCutTube(cTDiameter, cTWallDepth, angleOfInt, rTDiameter, intSurface, viewRT, viewCT);
                model.Children.Add(cutTube);
                cutUnfoldedModel = createUnfoldedCutTube(cTDiameter, cTWallDepth, angleOfInt, rTDiameter, intSurface, viewRT, viewCT, sendToSignLab);
                unfoldedModel.Children.Add(cutUnfoldedModel);
            }

            if (sendToSignLab)
            {
                // When viewRT is false, recUnfoldedModel is the empty model from the start of the
                // constructor, so its geometry cast gives null; createBatchFile only reads geoRT
                // when viewRT is true, and geoCT only when viewCT is true.
                createBatchFile((MeshGeometry3D)recUnfoldedModel.Geometry, (MeshGeometry3D)cutUnfoldedModel.Geometry, viewRT, viewCT);
            }
            Model = model;
            UnfoldedModel = unfoldedModel;
        }
        /*
         * Needed for rectangle canvas size of unfolded shapes
         */
        double finalXMax;
        /// <summary>
        /// Starts at 0 and is only raised, to half the height of the tallest unfolded mesh.
        /// </summary>
        double finalYMax;
        public double getFinalX()
        {
            return finalXMax;
        }
        public double getFinalY()
        {
            return finalYMax;
        }
        /*
          This function creates the cylindrical rectangular tube
         */
        public GeometryModel3D createRecTube(double cTDiameter, double cTWallDepth, double angleOfInt, double rTDiameter, bool intSurface, bool viewRT, bool viewCT)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();
            angleOfInt = angleOfInt * (Math.PI / 180);

            Point3D temppoint, temppoint2;
            double angle = Math.PI / 180;
            double rTRadius = rTDiameter / 2;
            double angleOfOrth = (Math.PI / 2) - angleOfInt;
            // cos(π/2 − a) equals sin a, so this is the inner diameter divided by sin a, which is
            // the length of the cut ellipse's long axis. With inner diameter 1.8: 90° gives 1.8
            // and 30° gives 3.6.
            double larger = (cTDiameter - 2 * cTWallDepth) / 2 / Math.Cos(angleOfOrth) * 2;
            // Keeps the tube at least as long as its own diameter when the angle is steep.
            if (rTDiameter > larger)
            {
                larger = rTDiameter;
            }

            // Even positions hold the ring at z = −larger and odd positions the ring at z =
            // +larger, so consecutive indices alternate between the two ends.
            for (int i = 0; i < 360; i++)
            {
                temppoint = new Point3D(rTRadius * Math.Cos(angle * i), rTRadius * Math.Sin(angle * i), 0);
                temppoint.Z -= larger;
                mg.Positions.Add(temppoint);

                temppoint2 = new Point3D(rTRadius * Math.Cos(angle * i), rTRadius * Math.Sin(angle * i), 0);
                temppoint2.Z += larger;
                mg.Positions.Add(temppoint2);
            }

            // Each i makes the triangle (i, i+1, i+2) over the alternating rings. The last two
            // wrap to indices 0 and 1 to close the seam, and every other triangle is reversed so
            // all 720 keep the same winding.
            for (int i = 0; i < 360 * 2; i++)
            {
                int p1 = i;
                int p2 = i + 1;
                int p3 = i + 2;
                if (i >= 360 * 2 - 2)
                {
                    if (i >= 360 * 2 - 1)
                    {
                        p2 = 0;
                        p3 = 1;
                    }
                    else
                    {
                        p3 = 0;
                    }
                }
                if (i % 2 != 0)
                {
                    mg.TriangleIndices.Add(p1);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p3);
                }
                else
                {
                    mg.TriangleIndices.Add(p3);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p1);
                }
            }

            gm.Geometry = mg;
            // Silver marks front faces and crimson back faces, so the inside of the tube shows
            // red.
            gm.Material = new DiffuseMaterial(Brushes.Silver);
            gm.BackMaterial = new DiffuseMaterial(Brushes.Crimson);
            return gm;
        }

        /*
         * This function creates the cylindrical rectangular surface
         */
        public GeometryModel3D createRecSurface(double cTDiameter, double cTWallDepth, double angleOfInt, double rTDiameter, bool intSurface, bool viewRT, bool viewCT)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();
            angleOfInt = angleOfInt * (Math.PI / 180);

            Point3D temppoint;

            double rTRadius = rTDiameter / 2;
            double angleOfOrth = (Math.PI / 2) - angleOfInt;
            // Unlike createRecTube, this length is not raised to rTDiameter.
            double larger = (cTDiameter - 2 * cTWallDepth) / 2 / Math.Cos(angleOfOrth) * 2;

            // A square in the plane x = 0, 2·cTDiameter wide in Y and 2·larger long in Z.
            temppoint = new Point3D(0, -cTDiameter, -larger);
            mg.Positions.Add(temppoint);

            temppoint = new Point3D(0, -cTDiameter, larger);
            mg.Positions.Add(temppoint);

            temppoint = new Point3D(0, cTDiameter, larger);
            mg.Positions.Add(temppoint);

            temppoint = new Point3D(0, cTDiameter, -larger);
            mg.Positions.Add(temppoint);

            // Two triangles, (2,1,0) and (0,3,2), wound the same way to cover the square.
            mg.TriangleIndices.Add(2);
            mg.TriangleIndices.Add(1);
            mg.TriangleIndices.Add(0);
            mg.TriangleIndices.Add(0);
            mg.TriangleIndices.Add(3);
            mg.TriangleIndices.Add(2);

            gm.Geometry = mg;

            gm.Material = new DiffuseMaterial(Brushes.Silver);
            gm.BackMaterial = new DiffuseMaterial(Brushes.Crimson);
            return gm;
        }

        /*
         * This function creates the cylindrical cut tube
         */
        public GeometryModel3D createCutTube(double cTDiameter, double cTWallDepth, double angleOfInt, double rTDiameter, bool intSurface, bool viewRT, bool viewCT)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();
            angleOfInt = angleOfInt * (Math.PI / 180);

            Point3D temppoint, temppoint2;

            double angle = Math.PI / 180;
            double cTRadius = (cTDiameter - 2 * cTWallDepth) / 2;
            // Acos needs the inner radius r to be no larger than the round tube's radius R, or b
            // is NaN. Since cos b = r/R, shift works out to √(R² − r²).
            double b = Math.Acos((cTDiameter - 2 * cTWallDepth) / 2 / (rTDiameter / 2));
            // Twice this value is R − shift, which later cancels the constant terms in the edge's
            // X.
            double gapFromCenter = (rTDiameter / 2 - (rTDiameter / 2) * Math.Sin(b)) / 2;
            double shift = (rTDiameter / 2) * Math.Sin(b);
            
            if(intSurface)
            {
                gapFromCenter = 0;
            }
            
            double angleOfOrth = (Math.PI / 2) - angleOfInt;
            // Not doubled here, so this is r / sin a, the half-length of the oblique ellipse along
            // Z.
            double larger = (cTDiameter - 2 * cTWallDepth) / 2 / Math.Cos(angleOfOrth);
            //for rotation 
            double xTransDistance = Math.Sin(angleOfInt) * (larger * 2);
            // With larger = r / sin a, these come to xTransDistance = 2r and zTransDistance =
            // 2r·cot a, the offset of the tube's far end.
            double zTransDistance = Math.Cos(angleOfInt) * (larger * 2);

            // Rotation about the Y axis by angleOfOrth. WPF multiplies the point as a row vector,
            // so the third row carries the sine term into X.
            Matrix3D rotXMat = new Matrix3D(Math.Cos(-angleOfOrth), 0, Math.Sin(-angleOfOrth), 0,
                                            0, 1, 0, 0,
                                            -Math.Sin(-angleOfOrth), 0, Math.Cos(-angleOfOrth), 0,
                                             0, 0, 0, 1);


            double outerSquare, x;
            
            // R, so that without intSurface the cut edge starts on the round tube's surface rather
            // than at the centre plane.
            double minus = 0;
            if(!intSurface)
            {
                minus = rTDiameter / 2;
            }
            if (!intSurface)
            {
                for (int i = 0; i < 360; i++)
                {
                    // Even positions: the far end of the tube, a circle of radius r tilted by
                    // rotXMat and moved out by the translations.
                    temppoint = new Point3D(0, cTRadius * Math.Sin(angle * i), cTRadius * Math.Cos(angle * i));
                    temppoint = Point3D.Multiply(temppoint, rotXMat);
                    temppoint.X += minus + xTransDistance;
                    temppoint.Z -= zTransDistance;
                    mg.Positions.Add(temppoint);

                    // cos(θ − π) = −cos θ, so Z is larger·cos θ and the odd points trace an
                    // ellipse with r across Y and r / sin a along Z.
                    temppoint2 = new Point3D(minus, cTRadius * Math.Sin(angle * i), -(larger * Math.Cos(angle * i - Math.PI)));
                    outerSquare = cTRadius * Math.Sin(angle * i);
                    x = Math.Sqrt(Math.Pow(rTDiameter / 2, 2) - Math.Pow(outerSquare, 2)) - shift;
                    // After the cancellation, X equals √(R² − y²) with y = r·sin θ, so the edge
                    // lies on the round tube. Example R = 1, r = 0.6: θ = 0 gives X = 1, θ = 90°
                    // gives X = 0.8, and 0.8² + 0.6² = 1.
                    temppoint2.X += x - gapFromCenter * 2;
                    mg.Positions.Add(temppoint2);
                }
            }
            else
            {
                // Here the odd points stay in the plane x = 0, so the edge is the flat ellipse
                // matching createRecSurface.
                for (int i = 0; i < 360; i++)
                {
                    temppoint = new Point3D(0, cTRadius * Math.Sin(angle * i), cTRadius * Math.Cos(angle * i));
                    temppoint = Point3D.Multiply(temppoint, rotXMat);
                    temppoint.X += minus + xTransDistance;
                    temppoint.Z -= zTransDistance;
                    mg.Positions.Add(temppoint);

                    temppoint2 = new Point3D(minus, cTRadius * Math.Sin(angle * i), -(larger * Math.Cos(angle * i - Math.PI)));
                    outerSquare = cTRadius * Math.Sin(angle * i);
                    x = Math.Sqrt(Math.Pow(rTDiameter / 2, 2) - Math.Pow(outerSquare, 2)) - shift;
                    mg.Positions.Add(temppoint2);
                }
            }

            // Same strip-and-seam triangulation as createRecTube, joining the far-end circle to
            // the cut edge.
            for (int i = 0; i < 360 * 2; i++)
            {
                int p1 = i;
                int p2 = i + 1;
                int p3 = i + 2;
                if (i >= 360 * 2 - 2)
                {
                    if (i >= 360 * 2 - 1)
                    {
                        p2 = 0;
                        p3 = 1;
                    }
                    else
                    {
                        p3 = 0;
                    }
                }

                if (i % 2 != 0)
                {
                    mg.TriangleIndices.Add(p1);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p3);
                }
                else
                {
                    mg.TriangleIndices.Add(p3);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p1);
                }
            }

            gm.Geometry = mg;
            gm.Material = new DiffuseMaterial(Brushes.Silver);
            gm.BackMaterial = new DiffuseMaterial(Brushes.Crimson);
            return gm;
        }

        /*
         * This function creates the unfolded cylindrical rectangular shape
         */
        public GeometryModel3D createUnfoldedRecTube(double cTDiameter, double cTWallDepth, double angleOfInt, double rTDiameter, bool intSurface, bool viewRT, bool viewCT, bool sendToSignLab = false)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();
            angleOfInt = angleOfInt * (Math.PI / 180);
            Point3D temppoint, temppoint2;

            double rectTubeDistance = 0;
            if(viewCT)
            {
                // Only reached with both views on, so this is π·d/2 − d/2. With d = 2 this gives
                // rectTubeDistance = 0.05 + 1 + 2.1416 = 3.1916, which places the ellipse left of
                // centre.
                double CT_recTube = (Math.PI * cTDiameter) - (finalXMax - 0.1);
                rectTubeDistance = 0.05 + (cTDiameter / 2) + CT_recTube;
            }

            double angle = Math.PI / 180;
            double cTRadius = (cTDiameter - 2 * cTWallDepth) / 2;
            double b = Math.Acos((cTDiameter - 2 * cTWallDepth) / 2 / (rTDiameter / 2));
            double gapFromCenter = (rTDiameter / 2 - (rTDiameter / 2) * Math.Sin(b)) / 2;
            double angleOfOrth = (Math.PI / 2) - angleOfInt;
            double larger = (cTDiameter - 2 * cTWallDepth) / 2 / Math.Cos(angleOfOrth);

            // Every even point is the same centre, so the strip becomes a fan that fills the
            // ellipse.
            for (int i = 0; i < 360; i++)
            {
                temppoint = new Point3D(-rectTubeDistance, 0, 0);
                mg.Positions.Add(temppoint);

                // The hole outline: r across X and r / sin a along Y, both centred at
                // −rectTubeDistance.
                temppoint2 = new Point3D(cTRadius * Math.Sin(angle * i), -(larger * Math.Cos(angle * i - Math.PI)), 0);
                temppoint2.X -= rectTubeDistance;
                mg.Positions.Add(temppoint2);
            }

            for (int i = 0; i < 360 * 2; i++)
            {
                int p1 = i;
                int p2 = i + 1;
                int p3 = i + 2;
                if (i >= 360 * 2 - 2)
                {
                    if (i >= 360 * 2 - 1)
                    {
                        p2 = 0;
                        p3 = 1;
                    }
                    else
                    {
                        p3 = 0;
                    }
                }

                if (i % 2 != 0)
                {
                    mg.TriangleIndices.Add(p1);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p3);
                }
                else
                {
                    mg.TriangleIndices.Add(p3);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p1);
                }
            }

            gm.Geometry = mg;
            // Half the mesh height, which is about r / sin a, so the canvas is tall enough for the
            // ellipse.
            if (finalYMax < (gm.Bounds.SizeY / 2))
            {
                finalYMax = gm.Bounds.SizeY / 2;
            }
            gm.Material = new DiffuseMaterial(Brushes.Black);
            gm.BackMaterial = new DiffuseMaterial(Brushes.Black);
            return gm;
        }
        /*
         * This function creates the unfolded cylindrical cut tube
         */
        public GeometryModel3D createUnfoldedCutTube(double cTDiameter, double cTWallDepth, double angleOfInt, double rTDiameter, bool intSurface, bool viewRT, bool viewCT, bool sendToSignLab = false)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();

            Point3D temppoint, temppoint2;

            double cutTubeDistance = 0;
            if(viewCT)
            {
                // Both views with d = 2 give 4.2416 − 0.1 − 3.1416 + 0.05 = 1.05. With CT alone,
                // finalXMax has no 0.1 gap, so this gives −0.05.
                cutTubeDistance = finalXMax - 0.1 - ((cTDiameter * Math.PI) / 2);
                cutTubeDistance += 0.05;
            }
            angleOfInt = angleOfInt * (Math.PI / 180);
            // Outer circumference, the width of the unrolled pattern.
            double C = Math.PI * cTDiameter;
            double delta = (Math.PI * 2) / C;

            double angle = Math.PI / 180;
            double cTRadius = (cTDiameter - 2 * cTWallDepth) / 2;
            double b = Math.Acos((cTDiameter - 2 * cTWallDepth) / 2 / (rTDiameter / 2));
            double gapFromCenter = (rTDiameter / 2 - (rTDiameter / 2) * Math.Sin(b)) / 2;
            double shift = (rTDiameter / 2) * Math.Sin(b);
            double angleOfOrth = (Math.PI / 2) - angleOfInt;
            double largerRadius = (cTDiameter - 2 * cTWallDepth) / 2 / Math.Cos(angleOfOrth);
            double xTransDistance = Math.Sin(angleOfInt);
            double zTransDistance = Math.Cos(angleOfInt);

            double yOffSetSmall = 0;
            double yOffSetBig = 0;
            // At i = 0 this is the ellipse's half-length r / sin a, so squareRoot becomes √(L² −
            // r²) = r·cot a, the largest axial offset of the cut.
            double minus = Math.Sqrt(Math.Pow(cTRadius * Math.Sin(angle * 0), 2) + Math.Pow(largerRadius * Math.Cos(angle * 0 - Math.PI), 2));

            double squareRoot = Math.Sqrt(Math.Pow(minus, 2) - Math.Pow((cTDiameter - 2 * cTWallDepth) / 2, 2));
            double squareRootWithOffSet = squareRoot;
            if (!intSurface)
            {
                for (int i = 0; i < 360; i++)
                {
                    yOffSetSmall = cTRadius * Math.Sin(angle * i);
                    // How far the saddle dips at this angle: −(R − shift) at θ = 0, rising to 0 at
                    // θ = 90°.
                    yOffSetBig = -(Math.Sqrt(Math.Pow(rTDiameter / 2, 2) - Math.Pow(yOffSetSmall, 2)) - shift);

                    // Equal to the i = 0 outline point, which is the lowest Y. Every triangle fans
                    // from this anchor to the outline.
                    temppoint = new Point3D(cutTubeDistance, -(rTDiameter / 2 - shift) - squareRootWithOffSet, 0);

                    minus = Math.Sqrt(Math.Pow(cTRadius * Math.Sin(angle * i), 2) + Math.Pow(largerRadius * Math.Cos(angle * i - Math.PI), 2));
                    // The per-angle root equals |cos θ|·r·cot a, so the sign is restored to follow
                    // cos θ. Example r = 0.9, a = 45°: 0.9 at i = 0 and −0.9 at i = 180.
                    if (i > 90 && i < 270)
                    {
                        // Rounding to three places stops a difference that should be zero, at 90°
                        // and 270°, from drifting slightly below zero and making Sqrt return NaN.
                        squareRoot = -(Math.Sqrt(Math.Round(Math.Pow(minus, 2) - Math.Pow((cTDiameter - 2 * cTWallDepth) / 2, 2), 3)));
                    }
                    else
                    {
                        squareRoot = (Math.Sqrt(Math.Round(Math.Pow(minus, 2) - Math.Pow((cTDiameter - 2 * cTWallDepth) / 2, 2), 3)));
                    }

                    mg.Positions.Add(temppoint);
                    // Degree i maps to i/360 of the circumference, shifted so the pattern is
                    // centred on cutTubeDistance; the last point is at 359/360.
                    temppoint2 = new Point3D((i / 360.00) * C, yOffSetBig - squareRoot, 0);
                    temppoint2.X -= C / 2;
                    temppoint2.X += cutTubeDistance;
                    mg.Positions.Add(temppoint2);
                }
            }
            else
            {
                // yOffSetBig stays 0 in this branch, so the outline is the plain wave −r·cot a·cos
                // θ with no saddle term.
                for (int i = 0; i < 360; i++)
                {
                    temppoint = new Point3D(cutTubeDistance, -squareRootWithOffSet, 0);

                    minus = Math.Sqrt(Math.Pow(cTRadius * Math.Sin(angle * i), 2) + Math.Pow(largerRadius * Math.Cos(angle * i - Math.PI), 2));
                    if (i > 90 && i < 270)
                    {
                        squareRoot = -(Math.Sqrt(Math.Round(Math.Pow(minus, 2) - Math.Pow((cTDiameter - 2 * cTWallDepth) / 2, 2), 3)));
                    }
                    else
                    {
                        squareRoot = (Math.Sqrt(Math.Round(Math.Pow(minus, 2) - Math.Pow((cTDiameter - 2 * cTWallDepth) / 2, 2), 3)));
                    }

                    mg.Positions.Add(temppoint);
                    temppoint2 = new Point3D((i / 360.00) * C, yOffSetBig - squareRoot, 0);
                    temppoint2.X -= C / 2;
                    temppoint2.X += cutTubeDistance;
                    mg.Positions.Add(temppoint2);
                }
            }

            // Stops two short, so no triangle joins the last column back to the first and the
            // unrolled strip stays open at its ends.
            for (int i = 0; i < 360 * 2 - 2; i++)
            {
                int p1 = i;
                int p2 = i + 1;
                int p3 = i + 2;
                if (i >= 360 * 2 - 2)
                {
                    if (i >= 360 * 2 - 1)
                    {
                        p2 = 0;
                        p3 = 1;
                    }
                    else
                    {
                        p3 = 0;
                    }
                }

                if (i % 2 != 0)
                {
                    mg.TriangleIndices.Add(p1);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p3);
                }
                else
                {
                    mg.TriangleIndices.Add(p3);
                    mg.TriangleIndices.Add(p2);
                    mg.TriangleIndices.Add(p1);
                }
            }

            gm.Geometry = mg;
            if (finalYMax < (gm.Bounds.SizeY / 2))
            {
                finalYMax = gm.Bounds.SizeY / 2;
            }
            gm.Material = new DiffuseMaterial(Brushes.Black);
            gm.BackMaterial = new DiffuseMaterial(Brushes.Black);
            return gm;
        }

        /*this function dynamically creates a sign lab file to lauch the shapes created by formatted coordinates */
        public void createBatchFile(MeshGeometry3D geoRT, MeshGeometry3D geoCT, bool viewRT, bool viewCT)
        {
            // Reads units.ini from the working directory and keeps the text after its first six
            // characters. A missing file or text shorter than six characters throws.
            string contents = System.IO.File.ReadAllText("units.ini").Substring(6);//will change depending on file lengths
            double divide = 1.0;
            // The match is exact. "in" divides coordinates by 0.393701 (2.0 becomes about 5.08),
            // "mm" divides by 10 (2.0 becomes 0.2), and any other text keeps 1.
            switch (contents)
            {
                case "in":
                    {
                        divide = 0.393701;
                        break;
                    }
                case "mm":
                    {
                        divide = 10.0;
                        break;
                    }
            }
            //find first uncreated index
            int i = 0;
            // Finds the first free CustomN.lua so earlier scripts are never overwritten.
            while (System.IO.File.Exists("scripts\\ExternalLua\\Custom" + i + ".lua"))
            {
                ++i;
            }
            System.IO.StreamWriter file = new System.IO.StreamWriter("scripts\\ExternalLua\\Custom" + i + ".lua");
            file.WriteLine("--Tube Cut");
            file.WriteLine("module(...,package.seeall)");
            if (viewRT)
            {
                file.WriteLine("function RT()");
                file.WriteLine("local s = GroupedShapesV1:new(\"Custom\")");
                file.WriteLine("s:SetLineWidth(0.0)");//don't forget the line width
                // Invariant formatting keeps '.' as the decimal separator in the script whatever
                // the culture. Position 1 is the first outline point.
                file.WriteLine(FormattableString.Invariant($"s:MoveTo({geoRT.Positions.ElementAt(1).X / divide}, {geoRT.Positions.ElementAt(1).Y / divide})"));
                double x;
                double y;
                // k = 1, 3, …, 719 visits all 360 outline points and skips the centre and anchor
                // points at even positions; the first LineTo repeats the MoveTo point.
                for (int k = 1; k <= 720; k += 2)
                {
                    x = geoRT.Positions.ElementAt(k).X;
                    y = geoRT.Positions.ElementAt(k).Y;
                    file.WriteLine(FormattableString.Invariant($"s:LineTo({x / divide}, {y / divide})"));
                }
                // The ellipse is closed here, while the CT pattern below is left open at its
                // unrolled ends.
                file.WriteLine("s:CloseTo()");
                file.WriteLine("s:AppendToDrawing()");
                file.WriteLine("end\n");
            }
            if (viewCT)
            {
                file.WriteLine("function CT()");
                file.WriteLine("local s = GroupedShapesV1:new(\"Custom\")");
                file.WriteLine("s:SetLineWidth(0.0)");//don't forget the line width
                file.WriteLine(FormattableString.Invariant($"s:MoveTo({geoCT.Positions.ElementAt(1).X / divide}, {geoCT.Positions.ElementAt(1).Y / divide})"));
                double x;
                double y;
                for (int k = 1; k <= 720; k += 2)
                {
                    x = geoCT.Positions.ElementAt(k).X;
                    y = geoCT.Positions.ElementAt(k).Y;
                    file.WriteLine(FormattableString.Invariant($"s:LineTo({x / divide}, {y / divide})"));
                }
                file.WriteLine("s:AppendToDrawing()");
                file.WriteLine("end\n");
            }
            // Draw calls only the functions written above, so its body matches the chosen views.
            file.WriteLine("function Draw()");
            if (viewRT)//call the functions that we need
            {
                file.WriteLine("RT()");
            }
            if (viewCT)
            {
                file.WriteLine("CT()");
            }
            file.WriteLine("end");
            file.Close();
        }

        /// <summary>
        /// Both hold a Model3DGroup set by the constructor; Model has the 3D parts and
        /// UnfoldedModel the flat outlines.
        /// </summary>
        public Model3D Model { get; set; }
        public Model3D UnfoldedModel { get; set; }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace CustomHelix.Shapes
{
    public class OpenCone
    {
        private double finalXMax, finalYMax;
        private double cutAngle, nestAngle;

        /// <summary>
        /// Builds the open frustum, its ends cut by planes tilted by baseAngle and topAngle (the
        /// top tilt turned about the axis by topSpinAngle), and its wall unrolled flat, cut at
        /// minCutAngle and turned by minNestAngle. With autoMinimize both angles are the ones that
        /// give the smallest bounding rectangle.
        /// </summary>
        public OpenCone(double resolution, double baseWidth, double topWidth, double height, double topAngle, double baseAngle, double topSpinAngle, bool autoMinimize, double minCutAngle, double minNestAngle, bool sendToSignLab = false)
        {
            // Create the Models
            Model3DGroup model = new Model3DGroup();
            Model3DGroup unfolded_model = new Model3DGroup();

            cutAngle = minCutAngle;
            nestAngle = minNestAngle;

            // Create the Meshes
            GeometryModel3D mesh = createOpenCone((int)resolution, baseWidth, topWidth, height, topAngle, baseAngle, topSpinAngle);
            GeometryModel3D unfolded_mesh = createUnfoldedOpenCone(mesh.Geometry as MeshGeometry3D, (int)resolution, autoMinimize, sendToSignLab);

            // Add meshes to model
            model.Children.Add(mesh);
            unfolded_model.Children.Add(unfolded_mesh);

            Model = model;
            UnfoldedModel = unfolded_model;
        }

        public double getFinalX()
        {
            return finalXMax;
        }

        public double getFinalY()
        {
            return finalYMax;
        }

        public double getCutAngle()
        {
            return cutAngle;
        }

        public double getNestAngle()
        {
            return nestAngle;
        }

        public GeometryModel3D createOpenCone(int resolution, double baseWidth, double topWidth, double height, double topAngle, double baseAngle, double topSpinAngle)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();
            topAngle = topAngle * (Math.PI / 180);
            baseAngle = baseAngle * (Math.PI / 180);
            topSpinAngle = topSpinAngle * (Math.PI / 180);

            double angle = (Math.PI * 2) / resolution;
            Point3D baseCentre = new Point3D(0, 0, -height / 2), topCentre = new Point3D(0, 0, height / 2);
            // Normals of the two cutting planes: the base plane tilts towards +x, the top plane
            // likewise and is then turned about the axis by the spin angle.
            Vector3D baseNormal = new Vector3D(Math.Sin(baseAngle), 0, Math.Cos(baseAngle));
            Vector3D topNormal = new Vector3D(Math.Sin(topAngle) * Math.Cos(topSpinAngle), Math.Sin(topAngle) * Math.Sin(topSpinAngle), Math.Cos(topAngle));

            Point3D temppoint, temppoint2;
            // Positions are stored in pairs, one per side: even indices on the base edge and odd
            // indices on the top edge, each where the straight line up the wall meets its plane.
            for (int i = 0; i < resolution; i++)
            {
                temppoint = new Point3D(baseWidth / 2 * Math.Cos(angle * i), baseWidth / 2 * Math.Sin(angle * i), -height / 2);
                temppoint2 = new Point3D(topWidth / 2 * Math.Cos(angle * i), topWidth / 2 * Math.Sin(angle * i), height / 2);
                Vector3D side = temppoint2 - temppoint;
                mg.Positions.Add(temppoint + side * (Vector3D.DotProduct(baseNormal, baseCentre - temppoint) / Vector3D.DotProduct(baseNormal, side)));
                mg.Positions.Add(temppoint + side * (Vector3D.DotProduct(topNormal, topCentre - temppoint) / Vector3D.DotProduct(topNormal, side)));
            }

            // The same triangle strip as the tubes, wrapping back to 0 and 1 to close the wall.
            for (int i = 0; i < resolution * 2; i++)
            {
                int p1 = i;
                int p2 = i + 1;
                int p3 = i + 2;
                if (i >= resolution * 2 - 2)
                {
                    if (i >= resolution * 2 - 1)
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

        public GeometryModel3D createUnfoldedOpenCone(MeshGeometry3D folded, int resolution, bool autoMinimize, bool sendToSignLab)
        {
            GeometryModel3D gm = new GeometryModel3D();
            MeshGeometry3D mg = new MeshGeometry3D();

            if (autoMinimize)
            {
                // Tries a cut at every side and every nesting angle up to 90° (a quarter turn
                // gives the same rectangle again) and keeps the smallest area.
                double area = double.MaxValue;
                for (int k = 0; k < resolution; k++)
                {
                    Point3D[] flat = unroll(folded, resolution, k * 360.0 / resolution);
                    for (int d = 0; d < 90; d++)
                    {
                        nest(flat, d);
                        if (finalXMax * finalYMax < area)
                        {
                            area = finalXMax * finalYMax;
                            cutAngle = k * 360.0 / resolution;
                            nestAngle = d;
                        }
                    }
                }
            }

            foreach (Point3D point in nest(unroll(folded, resolution, cutAngle), nestAngle))
                mg.Positions.Add(point);

            // The strip does not wrap: the seam stays open, its side standing at both ends.
            for (int i = 0; i < resolution * 2; i++)
            {
                if (i % 2 != 0)
                {
                    mg.TriangleIndices.Add(i);
                    mg.TriangleIndices.Add(i + 1);
                    mg.TriangleIndices.Add(i + 2);
                }
                else
                {
                    mg.TriangleIndices.Add(i + 2);
                    mg.TriangleIndices.Add(i + 1);
                    mg.TriangleIndices.Add(i);
                }
            }

            gm.Geometry = mg;
            gm.Material = new DiffuseMaterial(Brushes.Crimson);
            gm.BackMaterial = new DiffuseMaterial(Brushes.Silver);

            if (sendToSignLab)
                createBatchFile(gm.Geometry as MeshGeometry3D);

            return gm;
        }

        /// <summary>
        /// Lays the wall flat from the side nearest cutAngle, one triangle of the strip at a time:
        /// each new point keeps its distances to the two points before it, always on the same
        /// side, so the sides follow each other to the right.
        /// </summary>
        private Point3D[] unroll(MeshGeometry3D folded, int resolution, double cutAngle)
        {
            int start = ((int)Math.Round(cutAngle / 360 * resolution) % resolution + resolution) % resolution;
            Point3D[] flat = new Point3D[resolution * 2 + 2];
            Point3D[] wall = new Point3D[resolution * 2 + 2];
            for (int i = 0; i < wall.Length; i++)
                wall[i] = folded.Positions.ElementAt(2 * ((start + i / 2) % resolution) + i % 2);

            flat[0] = new Point3D(0, 0, 0);
            flat[1] = new Point3D(0, (wall[1] - wall[0]).Length, 0);
            for (int i = 2; i < flat.Length; i++)
            {
                double d1 = (wall[i] - wall[i - 2]).Length, d2 = (wall[i] - wall[i - 1]).Length;
                Vector3D e = flat[i - 1] - flat[i - 2];
                double length = e.Length;
                e /= length;
                double along = (d1 * d1 - d2 * d2 + length * length) / (2 * length);
                double across = Math.Sqrt(Math.Max(0, d1 * d1 - along * along)) * (i % 2 == 0 ? 1 : -1);
                flat[i] = flat[i - 2] + e * along + new Vector3D(e.Y, -e.X, 0) * across;
            }
            return flat;
        }

        /// <summary>
        /// Turns the flat wall by nestAngle and centres it on the origin; finalXMax and finalYMax
        /// become its half extents.
        /// </summary>
        private Point3D[] nest(Point3D[] flat, double nestAngle)
        {
            nestAngle = nestAngle * (Math.PI / 180);
            Matrix3D rotZMat = new Matrix3D(Math.Cos(nestAngle), Math.Sin(nestAngle), 0, 0,
                                            -Math.Sin(nestAngle), Math.Cos(nestAngle), 0, 0,
                                            0, 0, 1, 0,
                                            0, 0, 0, 1);
            Point3D[] turned = flat.Select(p => Point3D.Multiply(p, rotZMat)).ToArray();
            double minX = turned.Min(p => p.X), maxX = turned.Max(p => p.X);
            double minY = turned.Min(p => p.Y), maxY = turned.Max(p => p.Y);
            finalXMax = (maxX - minX) / 2;
            finalYMax = (maxY - minY) / 2;
            Vector3D centre = new Vector3D((minX + maxX) / 2, (minY + maxY) / 2, 0);
            return turned.Select(p => p - centre).ToArray();
        }

        public void createBatchFile(MeshGeometry3D geo)
        {
            // The first six characters of units.ini are skipped and the rest must be exactly "in"
            // or "mm"; any other value leaves coordinates unscaled.
            string units = File.ReadAllText($@"units.ini").Substring(6);
            double divider = 1;
            if(units == "in") divider = 0.393701;
            else if(units == "mm") divider = 10;

            int i = 0;

            // Picks the first unused file number so earlier exports are never overwritten.
            while(File.Exists($@"scripts\ExternalLua\Custom{i}.lua"))
            {
                i++;
            }

            StreamWriter luaWriter = new StreamWriter($@"scripts\ExternalLua\Custom{i}.lua");

            //Write comment and declaration
            luaWriter.WriteLine("--Open Cone");
            luaWriter.WriteLine("module(...,package.seeall)");
            luaWriter.WriteLine("function Custom()");
            luaWriter.WriteLine($"local s = GroupedShapesV1:new(\"Custom\")");
            luaWriter.WriteLine($"s:SetLineWidth(0.0)");
            luaWriter.WriteLine(FormattableString.Invariant($"s:MoveTo({geo.Positions.ElementAt(0).X / divider}, {geo.Positions.ElementAt(0).Y / divider})"));
            double X, Y;
            // Walks the base edge (even positions) to the far end of the seam, then the top edge
            // (odd positions) back to the start.
            for(int j = 2; j < geo.Positions.Count; j += 2)
            {
                X = geo.Positions.ElementAt(j).X;
                Y = geo.Positions.ElementAt(j).Y;
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
            }
            for(int j = geo.Positions.Count - 1; j > 0; j -= 2)
            {
                X = geo.Positions.ElementAt(j).X;
                Y = geo.Positions.ElementAt(j).Y;
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
            }
            luaWriter.WriteLine($"s:CloseTo()");

            luaWriter.WriteLine($"s:AppendToDrawing()");
            luaWriter.WriteLine($"end\n");

            luaWriter.WriteLine("function Draw()");
            luaWriter.WriteLine("Custom()");
            luaWriter.WriteLine("end");
            luaWriter.Close();
        }

        public Model3D Model
        {
            get;
            set;
        }

        public Model3D UnfoldedModel
        {
            get;
            set;
        }
    }
}

/*
 * Builds two WPF 3D models of a rectangular box from its width, length and height. One is the
 * folded box centered on the origin, closed or with one open face. The other is its flat net in
 * the z = 0 plane: a bottom with four side flaps, plus a separate lid panel when closed. The
 * constructor builds both meshes. createUnfoldedBox also sets the layout extents that getFinalX
 * and getFinalY return, and it can pass its mesh to createBatchFile. That method writes the net's
 * outline as a Lua drawing script and depends on the fixed vertex order the net uses.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace CustomHelix.Shapes
{
    public class Box
    {
        /// <summary>
        /// Half-extents of the flat net along x and y after it has been centered by its transform.
        /// They are only set inside createUnfoldedBox, so they read 0 until a constructor or a
        /// direct call has run it.
        /// </summary>
        private double finalXMax, finalYMax;

        /// <summary>
        /// When sendToSignLab is true, construction also reads units.ini and writes a script file,
        /// so it can throw on file errors.
        /// </summary>
        public Box(double width, double length, double height, double spacing, bool openTop, bool sendToSignLab = false)
        {
            // Create the Models
            Model3DGroup model = new Model3DGroup();
            Model3DGroup unfolded_model = new Model3DGroup();

            // Create the Meshes
            GeometryModel3D mesh = createBox(width, length, height, spacing, openTop), unfolded_mesh = createUnfoldedBox(width, length, height, spacing, openTop, sendToSignLab);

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

        /// <summary>
        /// The eight corners are indexed so that bit 0 picks +x, bit 1 picks +z and bit 2 picks +y.
        /// For example, index 5 is (+w/2, +l/2, -h/2). Each face is two triangles over four of
        /// these shared corners.
        /// </summary>
        public GeometryModel3D createBox(double width, double length, double height, double spacing, bool openTop)
        {
            GeometryModel3D myGeometryModel = new GeometryModel3D();
            MeshGeometry3D myMeshGeometry = new MeshGeometry3D();

            Point3D point;

            point = new Point3D(-width / 2, -length / 2, -height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, -length / 2, -height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(-width / 2, -length / 2, height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, -length / 2, height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(-width / 2, length / 2, -height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, length / 2, -height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(-width / 2, length / 2, height / 2);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, length / 2, height / 2);
            myMeshGeometry.Positions.Add(point);

            // Bottom
            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(3);

            // Left
            myMeshGeometry.TriangleIndices.Add(4);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(5);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(4);

            // Top
            myMeshGeometry.TriangleIndices.Add(6);
            myMeshGeometry.TriangleIndices.Add(5);
            myMeshGeometry.TriangleIndices.Add(4);
            myMeshGeometry.TriangleIndices.Add(7);
            myMeshGeometry.TriangleIndices.Add(5);
            myMeshGeometry.TriangleIndices.Add(6);

            // Back
            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(4);
            myMeshGeometry.TriangleIndices.Add(4);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(6);

            // Right
            myMeshGeometry.TriangleIndices.Add(5);
            myMeshGeometry.TriangleIndices.Add(3);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(7);
            myMeshGeometry.TriangleIndices.Add(3);
            myMeshGeometry.TriangleIndices.Add(5);

            // Front
            if(!openTop)
            {
                myMeshGeometry.TriangleIndices.Add(2);
                myMeshGeometry.TriangleIndices.Add(3);
                myMeshGeometry.TriangleIndices.Add(6);
                myMeshGeometry.TriangleIndices.Add(6);
                myMeshGeometry.TriangleIndices.Add(3);
                myMeshGeometry.TriangleIndices.Add(7);
            }

            myGeometryModel.Geometry = myMeshGeometry;
            myGeometryModel.Material = new DiffuseMaterial(Brushes.Silver);
            // WPF does not draw back faces without a BackMaterial. The crimson back makes the
            // inside visible through the open face.
            myGeometryModel.BackMaterial = new DiffuseMaterial(Brushes.Crimson);

            return myGeometryModel;
        }

        /// <summary>
        /// Lays the net out flat at z = 0, centered on the bottom panel. The vertex order set here
        /// (0-3 bottom, 4-11 flaps in pairs, 12-15 lid) is what createBatchFile indexes into.
        /// </summary>
        public GeometryModel3D createUnfoldedBox(double width, double length, double height, double spacing, bool openTop, bool sendToSignLab)
        {
            GeometryModel3D myGeometryModel = new GeometryModel3D();
            MeshGeometry3D myMeshGeometry = new MeshGeometry3D();
            Point3D point;

            //Bottom
            point = new Point3D(-width / 2, -length / 2, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(-width / 2, length / 2, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, length / 2, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, -length / 2, 0);
            myMeshGeometry.Positions.Add(point);

            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(3);
            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(2);

            //Left face
            point = new Point3D(-width / 2 - height, -length / 2, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(-width / 2 - height, length / 2, 0);
            myMeshGeometry.Positions.Add(point);

            myMeshGeometry.TriangleIndices.Add(4);
            myMeshGeometry.TriangleIndices.Add(5);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(4);
            myMeshGeometry.TriangleIndices.Add(1);

            //Top face
            point = new Point3D(-width / 2, length / 2 + height, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2, length / 2 + height, 0);
            myMeshGeometry.Positions.Add(point);

            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(6);
            myMeshGeometry.TriangleIndices.Add(7);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(1);
            myMeshGeometry.TriangleIndices.Add(7);

            //Right face
            point = new Point3D(width / 2 + height, length / 2, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(width / 2 + height, -length / 2, 0);
            myMeshGeometry.Positions.Add(point);

            myMeshGeometry.TriangleIndices.Add(3);
            myMeshGeometry.TriangleIndices.Add(2);
            myMeshGeometry.TriangleIndices.Add(8);
            myMeshGeometry.TriangleIndices.Add(9);
            myMeshGeometry.TriangleIndices.Add(3);
            myMeshGeometry.TriangleIndices.Add(8);

            //Bottom face
            point = new Point3D(width / 2, -length / 2 - height, 0);
            myMeshGeometry.Positions.Add(point);
            point = new Point3D(-width / 2, -length / 2 - height, 0);
            myMeshGeometry.Positions.Add(point);

            myMeshGeometry.TriangleIndices.Add(11);
            myMeshGeometry.TriangleIndices.Add(0);
            myMeshGeometry.TriangleIndices.Add(3);
            myMeshGeometry.TriangleIndices.Add(10);
            myMeshGeometry.TriangleIndices.Add(11);
            myMeshGeometry.TriangleIndices.Add(3);

            // The cross reaches height beyond each half-side. With width 4, length 6 and height 2,
            // it spans x from -4 to 4 and y from -5 to 5.
            finalXMax = height + width / 2;
            finalYMax = height + length / 2;

            TranslateTransform3D myTransform = new TranslateTransform3D();

            if(!openTop)
            {
                // The lid is a width-by-length panel placed spacing beyond a flap. It goes left of
                // the left flap when length >= width, and otherwise below the lower flap.
                if(length >= width)
                {
                    //Draw on left
                    point = new Point3D(-width / 2 - height - spacing, -length / 2, 0);
                    myMeshGeometry.Positions.Add(point);
                    point = new Point3D(-width / 2 - height - spacing - width, -length / 2, 0);
                    myMeshGeometry.Positions.Add(point);
                    point = new Point3D(-width / 2 - height - spacing - width, length / 2, 0);
                    myMeshGeometry.Positions.Add(point);
                    point = new Point3D(-width / 2 - height - spacing, length / 2, 0);
                    myMeshGeometry.Positions.Add(point);

                    myMeshGeometry.TriangleIndices.Add(13);
                    myMeshGeometry.TriangleIndices.Add(14);
                    myMeshGeometry.TriangleIndices.Add(15);
                    myMeshGeometry.TriangleIndices.Add(12);
                    myMeshGeometry.TriangleIndices.Add(13);
                    myMeshGeometry.TriangleIndices.Add(15);

                    // The lid extends the layout on one side only. With width 4, length 6, height
                    // 2 and spacing 1, x runs from -9 to 4. finalXMax becomes 4 + 2.5 = 6.5, and
                    // shifting by +2.5 centers the span at -6.5 to 6.5.
                    finalXMax += (spacing + width) / 2;

                    myTransform = new TranslateTransform3D((width + spacing) / 2, 0, 0);
                }
                else
                {
                    point = new Point3D(-width / 2, -length / 2 - height - spacing - length, 0);
                    myMeshGeometry.Positions.Add(point);
                    point = new Point3D(-width / 2, -length / 2 - height - spacing, 0);
                    myMeshGeometry.Positions.Add(point);
                    point = new Point3D(width / 2, -length / 2 - height - spacing, 0);
                    myMeshGeometry.Positions.Add(point);
                    point = new Point3D(width / 2, -length / 2 - height - spacing - length, 0);
                    myMeshGeometry.Positions.Add(point);

                    myMeshGeometry.TriangleIndices.Add(12);
                    myMeshGeometry.TriangleIndices.Add(13);
                    myMeshGeometry.TriangleIndices.Add(14);
                    myMeshGeometry.TriangleIndices.Add(15);
                    myMeshGeometry.TriangleIndices.Add(12);
                    myMeshGeometry.TriangleIndices.Add(14);

                    // The same centering applies along y: the layout grows by spacing + length
                    // downward, so half of that is added and the net is shifted up by it.
                    finalYMax += (spacing + length) / 2;

                    myTransform = new TranslateTransform3D(0, (spacing + length) / 2, 0);
                }
            }

            myGeometryModel.Geometry = myMeshGeometry;
            myGeometryModel.Material = new DiffuseMaterial(Brushes.Crimson);
            myGeometryModel.BackMaterial = new DiffuseMaterial(Brushes.Silver);
            // The shift is applied through the model's Transform and not to the positions. The
            // mesh passed to createBatchFile therefore keeps untranslated coordinates centered on
            // the bottom panel.
            myGeometryModel.Transform = myTransform;

            if(sendToSignLab)
                createBatchFile(myGeometryModel.Geometry as MeshGeometry3D, openTop);

            return myGeometryModel;
        }

        public void createBatchFile(MeshGeometry3D geo, bool openTop)
        {
            // Everything after the first six characters of units.ini must be exactly "in" or "mm"
            // to change the divider. Any other text, including trailing whitespace or a newline,
            // leaves coordinates undivided. A file shorter than six characters makes Substring
            // throw.
            string units = File.ReadAllText($@"units.ini").Substring(6);
            double divider = 1;
            if(units == "in") divider = 0.393701;
            else if(units == "mm") divider = 10;

            int i = 0;

            // Picks the first unused CustomN.lua number, so earlier scripts in the folder are kept
            // and each call adds a new file.
            while(File.Exists($@"scripts\ExternalLua\Custom{i}.lua"))
            {
                i++;
            }

            StreamWriter luaWriter = new StreamWriter($@"scripts\ExternalLua\Custom{i}.lua");

            //Write comment and declaration
            luaWriter.WriteLine("--Box");
            luaWriter.WriteLine("module(...,package.seeall)");
            luaWriter.WriteLine("function Custom()");
            luaWriter.WriteLine($"local s = GroupedShapesV1:new(\"Custom\")");
            luaWriter.WriteLine($"s:SetLineWidth(0.0)");
            // Invariant formatting keeps a period as the decimal separator whatever the culture. A
            // comma would split a coordinate into two Lua arguments.
            luaWriter.WriteLine(FormattableString.Invariant($"s:MoveTo({geo.Positions.ElementAt(0).X / divider}, {geo.Positions.ElementAt(0).Y / divider})"));
            double X, Y;
            // Each pass draws one side of the cross: a bottom corner, that side's two flap
            // corners, then the next bottom corner. Pass 3 wraps back to corner 0. For j = 1 the
            // points are 1, 6, 7 and 2. Each pass repeats the corner the previous pass ended on.
            for(int j = 0; j < 4; j++)
            {
                X = geo.Positions.ElementAt(j).X;
                Y = geo.Positions.ElementAt(j).Y;
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
                X = geo.Positions.ElementAt(j * 2 + 4).X;
                Y = geo.Positions.ElementAt(j * 2 + 4).Y;
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
                X = geo.Positions.ElementAt(j * 2 + 5).X;
                Y = geo.Positions.ElementAt(j * 2 + 5).Y;
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
                if(j != 3)
                {
                    X = geo.Positions.ElementAt(j + 1).X;
                    Y = geo.Positions.ElementAt(j + 1).Y;
                    luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
                }
                else
                {
                    X = geo.Positions.ElementAt(0).X;
                    Y = geo.Positions.ElementAt(0).Y;
                    luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({X / divider}, {Y / divider})"));
                }
            }
            luaWriter.WriteLine($"s:CloseTo()");

            luaWriter.WriteLine($"s:AppendToDrawing()");
            luaWriter.WriteLine($"end\n");

            // The lid is written as a separate closed shape from vertices 12-15, which exist only
            // when the box is closed.
            if(!openTop)
            {
                luaWriter.WriteLine("function CustomTop()");
                luaWriter.WriteLine($"local s = GroupedShapesV1:new(\"CustomTop\")");
                luaWriter.WriteLine($"s:SetLineWidth(0.0)");
                luaWriter.WriteLine(FormattableString.Invariant($"s:MoveTo({geo.Positions.ElementAt(12).X / divider}, {geo.Positions.ElementAt(12).Y / divider})"));
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({geo.Positions.ElementAt(13).X / divider}, {geo.Positions.ElementAt(13).Y / divider})"));
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({geo.Positions.ElementAt(14).X / divider}, {geo.Positions.ElementAt(14).Y / divider})"));
                luaWriter.WriteLine(FormattableString.Invariant($"s:LineTo({geo.Positions.ElementAt(15).X / divider}, {geo.Positions.ElementAt(15).Y / divider})"));
                luaWriter.WriteLine($"s:CloseTo()");
                luaWriter.WriteLine($"s:AppendToDrawing()");
                luaWriter.WriteLine($"end\n");
            }

            // Draw calls the shape functions, including CustomTop only when it was written.
            luaWriter.WriteLine("function Draw()");
            luaWriter.WriteLine("Custom()");
            if(!openTop)
                luaWriter.WriteLine("CustomTop()");
            luaWriter.WriteLine("end");
            luaWriter.Close();
        }

        /// <summary>
        /// Set by the constructor to a group holding the folded mesh. UnfoldedModel below holds the
        /// flat net with its centering transform.
        /// </summary>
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

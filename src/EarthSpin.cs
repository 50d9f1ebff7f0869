/*
 * Builds a textured sphere mesh of the Earth, with its surface pushed in or out by a bump map, and
 * draws it orbiting over a starfield with an additive glow. CreateModel must run before Draw,
 * because Draw uses the static vertices, indexes and effect that CreateModel fills. Draw expects
 * the caller's SpriteBatch to have begun already. It ends that batch, draws the glow in its own
 * additive batch, renders the mesh with BasicEffect, and calls Begin again so the caller can keep
 * drawing. Update only moves the camera around the Y axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvatarParty
{
    public static class EarthSpin
    {
        public static void CreateModel(GraphicsDevice gd)
        {
            Texture2D heightMap = WorldSpriteHashtable.GetSprite("earthbump1k");
            // The whole bump map is copied into memory once so that every ring vertex can sample
            // it.
            Color[] heightMapData = new Color[heightMap.Width * heightMap.Height];
            heightMap.GetData<Color>(heightMapData);

            // Gives 108 vertices per ring; ring vertices sit at indexes 1 to 5724, row-major by
            // ring.
            int vertsAroundEdge = tesselations * 2;

            List<VertexPositionNormalTexture> verts = new List<VertexPositionNormalTexture>();
            List<int> indexes = new List<int>();

            // Vertex 0 is the south pole, with its texture coordinate on the bottom edge.
            verts.Add(new VertexPositionNormalTexture(Vector3.Down * radius, Vector3.Down, new Vector2(.5f, 1)));

            //Add points on each row of tesselations and around the edge of each row.
            for(int i =0;i<tesselations-1;i++)
            {
                // The angle runs from -π/2+π/54 to π/2-π/54 across the 53 rings, and dist =
                // sin(angle) is the ring's height.
                float angle = -(float)Math.PI / 2 + (i + 1) * (float)Math.PI / (tesselations);
                float dist = (float)Math.Sin(angle);

                for (int j = 0; j < vertsAroundEdge; j++)
                {
                    float distFromAxis = (float)Math.Cos(angle);

                    // X runs from 1 at j=0 to 0 at j=107, and Y = 1-(i+2)/56. The same value is
                    // used as the vertex texture coordinate.
                    Vector2 heightMapLoc = new Vector2(1-1f*j / (vertsAroundEdge-1),1-1f*(i+2)/(tesselations+2));
                    // Despite the names, x is the pixel row (from Y) and y is the column (from X).
                    // The modulo maps X=1 at j=0 back to column 0, so the read stays in range.
                    int x = (int)(heightMapLoc.Y * heightMap.Height);
                    int y = (int)(heightMapLoc.X * heightMap.Width) % heightMap.Width;
                    byte col = heightMapData[x * heightMap.Width + y].R;
                    // Maps the red channel to a ±2% offset: R=255 gives about +0.0198 and R=0
                    // gives -0.02. Only the distance from the axis is changed, not the height.
                    float val = .02f*((col-128) / 128.0f);
                    distFromAxis += val;

                    // Dividing by 107 puts j=107 at 2π, the same angle as j=0. That seam vertex
                    // has texture X=0, while the one at j=0 has X=1.
                    float rotation = (j * (float)Math.PI * 2) / (vertsAroundEdge-1);
                    float xLoc = (float)Math.Cos(rotation) * distFromAxis;

                    float zLoc = (float)Math.Sin(rotation) * distFromAxis;

                    Vector3 pos = new Vector3(xLoc, dist, zLoc);

                    // The normal starts at zero and is filled by setNormals from the neighbouring
                    // middle triangles.
                    verts.Add(new VertexPositionNormalTexture(pos*radius,Vector3.Zero,heightMapLoc));
                }
            }

            // The north pole is the last vertex, with its texture coordinate on the top edge.
            verts.Add(new VertexPositionNormalTexture(Vector3.Up * radius, Vector3.Up, new Vector2(.5f, 0)));

            int lastVertex = verts.Count - 1;

            //Handle first set of triangles
            for(int j = 0; j < vertsAroundEdge; j++)
            {
                // A fan from the south pole to ring 0. The (j+1) % vertsAroundEdge term closes the
                // fan from the last ring vertex back to the first.
                indexes.Add(0);
                indexes.Add(1 + (j+1) % vertsAroundEdge);
                indexes.Add(1 + (j) );
            }
            

            //Now handle all the triangle strips in the middle.
            for (int i = 0; i < tesselations - 2; i++)
            {
                for (int j = 0; j < vertsAroundEdge; j++)
                {
                    int i_2 = i + 1;
                    int j_2 = (j + 1) % vertsAroundEdge;

                    int index1 = 1 + i * vertsAroundEdge + j;
                    int index2 = 1 + i * vertsAroundEdge + j_2;
                    int index3 = 1 + i_2 * vertsAroundEdge + j;

                    indexes.Add(index1);
                    indexes.Add(index2);
                    indexes.Add(index3);

                    // Normals are accumulated only from these middle triangles; the pole fans add
                    // none.
                    setNormals(ref verts, index1, index2, index3);

                    index1 = 1 + i * vertsAroundEdge + j_2;
                    index2 = 1 + i_2 * vertsAroundEdge + j_2;
                    index3 = 1 + i_2 * vertsAroundEdge + j;

                    indexes.Add(index1);
                    indexes.Add(index2);
                    indexes.Add(index3);

                    setNormals(ref verts, index1, index2, index3);
                }
            }

            //and last batch
            for (int j = 0; j < vertsAroundEdge; j++)
            {
                indexes.Add(lastVertex);
                // lastVertex-1-k walks ring 52 backwards from its end, so this fan mirrors the
                // south-pole fan.
                indexes.Add(lastVertex-1-(j+1) % vertsAroundEdge);
                indexes.Add(lastVertex-1 - (j) );
            }

            vertices = verts.ToArray();
            EarthSpin.indexes = indexes.ToArray();

            effect = new BasicEffect(gd);
            effect.Texture = WorldSpriteHashtable.GetSprite("earthmap1k");
            effect.TextureEnabled = true;

            effect.EnableDefaultLighting();

            effect.PreferPerPixelLighting = true;

            effect.SpecularColor = new Vector3(.1f, .1f, .1f);
            
            effect.World = Matrix.Identity;
            // Field of view of 1 radian, near plane 0.01 and far plane 15. The camera orbits at
            // distance 3, so the sphere lies well inside that range.
            effect.Projection = Matrix.CreatePerspectiveFieldOfView(1, gd.Viewport.AspectRatio, .01f, 15);
        }

        /// <summary>
        /// Adds the unnormalised cross product of two triangle edges to each of its three vertices,
        /// so larger faces weigh more. Each vertex is a struct, so it is copied, changed and
        /// written back into the list, because a list indexer cannot be changed in place.
        /// </summary>
        private static void setNormals(ref List<VertexPositionNormalTexture> vertices, int index1, int index2, int index3)
        {
            Vector3 v1 = vertices[index1].Position - vertices[index3].Position;
            Vector3 v2 = vertices[index1].Position - vertices[index2].Position;
            Vector3 normal = Vector3.Cross(v1, v2);

            VertexPositionNormalTexture temp = vertices[index1];
            temp.Normal += normal;
            vertices[index1] = temp;

            temp = vertices[index2];
            temp.Normal += normal;
            vertices[index2] = temp;

            temp = vertices[index3];
            temp.Normal += normal;
            vertices[index3] = temp;
        }

        /// <summary>
        /// Decreased by 0.005 per Update, so the camera circles in the negative direction.
        /// </summary>
        private static float cameraRotation = 0;
        public static void Draw(SpriteBatch sb)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("starfield"), new Rectangle(0, 0, Game1.screenWidth, Game1.screenHeight), Color.White);

            // The batch passed in must already have begun; it is closed here so the glow can use
            // additive blending.
            sb.End();
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            // The glow is centred on (640, 360) by its origin and tinted a dim blue.
            sb.Draw(WorldSpriteHashtable.GetSprite("earth-glow"), new Rectangle(640,360,600,600), null, new Color(50,50,100), 0, new Vector2(282, 282)
                , SpriteEffects.None, 0);
            
            sb.End();

            GraphicsDevice gd = sb.GraphicsDevice;

            // Depth testing is off and blending is opaque, so the mesh draws straight over the
            // sprites.
            gd.DepthStencilState = DepthStencilState.None;
            gd.BlendState = BlendState.Opaque;

            // Gives 108·106 = 11,448 triangles: two fans of 108 and 52 strips of 216.
            int polyCount = indexes.Length / 3;

            // The camera sits at three radii from the centre, rotated about Y, always looking at
            // the origin.
            Vector3 cameraPosition = Vector3.Transform(new Vector3(0, 0, radius * 3), Matrix.CreateRotationY(cameraRotation));

            Vector3 target = new Vector3(0, 0, 0);

            effect.View = Matrix.CreateLookAt(cameraPosition, target, Vector3.Up);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                gd.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indexes, 0, polyCount);
            }

            // Restarts the batch with default settings so the caller can keep drawing and end it
            // as usual.
            sb.Begin();
        }

        public static void Update()
        {
            cameraRotation -= .005f;
        }

        private const float radius = 1f;
        /// <summary>
        /// 54 divisions give 53 rings between the poles.
        /// </summary>
        private const int tesselations = 54;

        private static VertexPositionNormalTexture[] vertices;

        private static int[] indexes;

        private static BasicEffect effect;
    }
}

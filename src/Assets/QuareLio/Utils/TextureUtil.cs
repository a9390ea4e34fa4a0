/*
 * Saves textures as PNG or JPG files and makes scaled copies of them, either on the GPU through a
 * shader blit or on the CPU by sampling pixels. Both resize methods round the source size times
 * the scale to get the target size and return a new texture, leaving the source pixels unchanged.
 * The CPU path reads every source pixel and fills a target array in row order with nearest,
 * bilinear or box-averaged samples chosen by the filter mode, then uploads that array.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.QuareLio.Utils {
    public class TextureUtil {
        public static void SavePNG(Texture2D tex, string path) {
            // Backslashes are turned into forward slashes before writing, and an existing file at
            // the path is overwritten.
            System.IO.File.WriteAllBytes(path.Replace("\\", "/"), tex.EncodeToPNG());
        }
        public static void SaveJPG(Texture2D tex, string path) {
            System.IO.File.WriteAllBytes(path.Replace("\\", "/"), tex.EncodeToJPG());
        }

        //Converts the source texture to the specified width and height
        //pSource - Source texture
        //pFilterMode - Filtering mode to use
        //pScale - Scale to apply
        //returns - Scaled image
        public static Texture2D ResizeTextureGPU(Texture2D pSource, FilterMode pFilterMode, float pScale) {
            // E.g. a 300x200 source at scale 0.5 gives a 150x100 target.
            var width = Mathf.RoundToInt(pSource.width*pScale);
            var height = Mathf.RoundToInt(pSource.height*pScale);

            var lastFilterMode = pSource.filterMode;
            // The requested filter mode is set on the source for the blit and restored before
            // returning.
            pSource.filterMode = pFilterMode;

            //We need to create a temporary texture with a render target
            //We can then read the pixels to create a new scaled texture
            var renderTarget = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);

            var mat = new Material(Shader.Find("QuareLio/ResizeImage"));
            // Blit draws the source through the resize shader into the target, which leaves that
            // target as the active render texture that ReadPixels copies from.
            Graphics.Blit(pSource, renderTarget, mat);
            var newTexture = new Texture2D(renderTarget.width, renderTarget.height, TextureFormat.ARGB32, false);
            newTexture.ReadPixels(new Rect(0, 0, renderTarget.width, renderTarget.height), 0, 0);
            newTexture.Apply();
            // The source still holds pFilterMode at this point, so the copy gets the requested
            // mode rather than the original one.
            newTexture.filterMode = pSource.filterMode;

            //Clean up
            RenderTexture.active = null;
            // The active target is cleared before the render texture is destroyed, so nothing
            // still points at it.
            UnityEngine.Object.DestroyImmediate(renderTarget);
            UnityEngine.Object.DestroyImmediate(mat);

            pSource.filterMode = lastFilterMode;

            return newTexture;
        }

        //Converts the source texture to the specified width and height
        //pSource - Source texture
        //pFilterMode - Filtering mode to use
        //pScale - Scale to apply
        //returns - Scaled image
        public static Texture2D ResizeTexture(Texture2D pSource, FilterMode pFilterMode, float pScale) {
            //*** Variables
            var sourcePixels = pSource.GetPixels(0);
            var sourceSize = new Vector2(pSource.width, pSource.height);
            var targetWidth = Mathf.RoundToInt(pSource.width*pScale);
            var targetHeight = Mathf.RoundToInt(pSource.height*pScale);

            //*** Process
            //Create the target texture
            var packedTexture = new Texture2D(targetWidth, targetHeight, TextureFormat.ARGB32, false);

            //Create the new texture
            var size = packedTexture.width*packedTexture.height;
            var targetPixels = new Color[size];
            // Source pixels per target pixel, used only as the box size in the Trilinear branch;
            // e.g. 300 wide down to 150 gives 2.
            var pixelScale = new Vector2(sourceSize.x/targetWidth, sourceSize.y/targetHeight);
            var targetEntry = new Vector2();
            // i walks the target pixels row by row, in the same flat order that GetPixels and
            // SetPixels use.
            for (var i = 0; i < size; ++i) {
                var x = (float) (i%targetWidth);
                // i/targetWidth is already integer division, so the row is the quotient.
                var y = Mathf.Floor(i/targetWidth);
                // Maps the target pixel back to source coordinates, e.g. target x 75 of 150 over a
                // 300-wide source gives 150.
                targetEntry.x = x/targetWidth*sourceSize.x;
                targetEntry.y = y/targetHeight*sourceSize.y;

                if (pFilterMode == FilterMode.Point) {
                    //The floor causes the wrong pixel to be selected
                    targetEntry.x = Mathf.Min(Mathf.Round(targetEntry.x), sourceSize.x - 1);
                    targetEntry.y = Mathf.Min(Mathf.Round(targetEntry.y), sourceSize.y - 1);

                    // Row-major index into the flat source array.
                    var sourceIndex = (int) ((targetEntry.y*sourceSize.x) + (targetEntry.x));
                    targetPixels[i] = sourcePixels[sourceIndex];
                } else if (pFilterMode == FilterMode.Bilinear) {
                    // The fractional parts weight the four neighbours, e.g. source x 10.25 blends
                    // columns 10 and 11 with a weight of 0.25 toward 11.
                    var xFrac = targetEntry.x - Mathf.Floor(targetEntry.x);
                    var yFrac = targetEntry.y - Mathf.Floor(targetEntry.y);

                    //Check upper bound
                    var xCeil = Mathf.Min(Mathf.Ceil(targetEntry.x), sourceSize.x - 1);
                    var yCeil = Mathf.Min(Mathf.Ceil(targetEntry.y), sourceSize.y - 1);
                    var x1y1 = ((int) (Mathf.Floor(targetEntry.y)*sourceSize.x)) + ((int) Mathf.Floor(targetEntry.x));
                    var x2y1 = ((int) (Mathf.Floor(targetEntry.y)*sourceSize.x)) + ((int) xCeil);
                    var x1y2 = ((int) (yCeil*sourceSize.x)) + ((int) (Mathf.Floor(targetEntry.x)));
                    var x2y2 = ((int) (yCeil*sourceSize.x)) + ((int) xCeil);

                    // Blends horizontally along the lower and upper rows, then vertically between
                    // those two results.
                    targetPixels[i] =
                        Color.Lerp(
                            Color.Lerp(sourcePixels[x1y1], sourcePixels[x2y1], xFrac),
                            Color.Lerp(sourcePixels[x1y2], sourcePixels[x2y2], xFrac),
                            yFrac);
                } else if (pFilterMode == FilterMode.Trilinear) {
                    //Should be clamp appropriately - might be a problem with edges
                    var xMin = (int) Mathf.Max(Mathf.Floor(targetEntry.x - (pixelScale.x*0.5f)), 0.0f);
                    var xMax = (int) Mathf.Min(Mathf.Ceil(targetEntry.x + (pixelScale.x*0.5f)), sourceSize.x);
                    var yMin = (int) Mathf.Max(Mathf.Floor(targetEntry.y - (pixelScale.y*0.5f)), 0.0f);
                    var yMax = (int) Mathf.Min(Mathf.Ceil(targetEntry.y + (pixelScale.y*0.5f)), sourceSize.y);

                    var final = new Color();
                    var sizeP = 0.0f;
                    for (var sourceY = yMin; sourceY < yMax; ++sourceY) {
                        for (var sourceX = xMin; sourceX < xMax; ++sourceX) {
                            final += sourcePixels[(int) ((sourceY*sourceSize.x) + sourceX)];
                            sizeP += 1.0f;
                        }
                    }

                    // Dividing the summed colour by the pixel count gives the mean.
                    targetPixels[i] = final/sizeP;
                }
            }

            // The array order matches the texture's, so SetPixels fills it directly and Apply
            // uploads it.
            packedTexture.SetPixels(targetPixels);
            packedTexture.Apply();

            return packedTexture;
        }
    }
}

/*
 * Encodes a bitmap as PNG into a memory stream rewound to its start, ready to be read. A null
 * bitmap, or a failure while creating the stream, yields null instead, and that failure is only
 * written to the console.
 */
using SkiaSharp;
using System;
using System.IO;
using UnderfloorHeating.Preview.Interfaces;

namespace UnderfloorHeating.Preview.Services
{
    /// <summary>
    /// Сервис для работы с выгрузкой в память в предпросмотр водяного тёплого пола
    /// </summary>
    public class UfhPreviewMemoryStreamService : IUfhPreviewMemoryStreamService
    {
        public MemoryStream GetPreviewMemoryStream(SKBitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // Encoding runs outside the try, so its exceptions reach the caller.
            var data = bitmap.Encode(SKEncodedImageFormat.Png, 95).ToArray();

            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream(data)
                {
                    Position = 0
                };
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Exception caught in process: {0}", e);
            }

            return stream;
        }   
    }
}

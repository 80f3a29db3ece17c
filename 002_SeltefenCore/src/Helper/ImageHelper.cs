/*
 * Downloads an image over HTTP and returns it as a base64 data URL. The MIME prefix is chosen only
 * from whether the URL text contains ".png" or ".gif", not from the response.
 * ResizeImageFromUrlAsync reads either the whole body or, for multipart responses, just the first
 * part through MultiPartStream. It then returns those bytes unchanged, or shrinks the image with
 * ImageSharp and re-encodes it as JPEG. Errors come back as a string starting with "Failed: "
 * instead of being thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Processing;
namespace Seltefen.Core.Helper;
public static class ImageHelper {

    [Obsolete("use ResizeImageFromUrlAsync with size 0")]
    public static async Task<String> GetImageAsBase64UrlAsync(String url) {
        String imgstart = "data:image/jpeg;base64,";
        if (url.Contains(".png")) {
            imgstart = "data:image/png;base64,";
        }
        // The gif check runs after the png check, so a URL such as "a.png.gif" gets the gif
        // prefix.
        if (url.Contains(".gif")) {
            imgstart = "data:image/gif;base64,";
        }
        using (System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler()) {
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler)) {
                byte[] imageBytes = await client.GetByteArrayAsync(url).ConfigureAwait(false);
                return imgstart + Convert.ToBase64String(imageBytes);
            }
        }
    }

    /// <summary>
    /// A size of 0 skips resizing, and quality goes to the JPEG encoder. Callers must check for the
    /// "Failed: " prefix, because any exception inside the try becomes that string.
    /// </summary>
    public static async Task<String> ResizeImageFromUrlAsync(string url, int size = 150, int quality = 75) {
        try {
            #region [setup data url prefix]
            string imgstart = "data:image/jpeg;base64,";
            if (url.Contains(".png")) {
                imgstart = "data:image/png;base64,";
            }
            if (url.Contains(".gif")) {
                imgstart = "data:image/gif;base64,";
            }
            #endregion

            byte[] imageBytes;
            using (System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler()) {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler)) {
                    //https://stackoverflow.com/questions/37083558/how-to-properly-set-httpclient-timeout-with-net-core
                    client.Timeout = TimeSpan.FromSeconds(5);
                    // ResponseHeadersRead lets the call return once the headers arrive, so the
                    // body can be read as a stream instead of buffered first.
                    var response = await client.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
                    response.EnsureSuccessStatusCode();
                    // For multipart content only the first part is taken, through NextPartAsync.
                    if (!response.Content.Headers.ContentType.MediaType.Contains("multipart")) {
                        imageBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    } else {
                        Seltefen.Core.Helper.MJpg.MultiPartStream stream = new Seltefen.Core.Helper.MJpg.MultiPartStream(await response.Content.ReadAsStreamAsync());
                        imageBytes = await stream.NextPartAsync();
                    }
                    #region [return directly if size is 0]
                    // This path keeps the original bytes, so the prefix guessed from the URL is
                    // used.
                    if (size == 0) {
                        //return directly
                        return imgstart + Convert.ToBase64String(imageBytes);
                    }
                    #endregion
                }
            }

            //resize
            using (Stream stream = new MemoryStream(imageBytes)) {
                using var image = SixLabors.ImageSharp.Image.Load(stream);
                // ResizeMode.Max keeps the aspect ratio within a size×size box, so an 800×400
                // image with size 150 becomes 150×75.
                image.Mutate(x => x
                    .Resize(new ResizeOptions {
                        Size = new Size(size, size),
                        Mode = SixLabors.ImageSharp.Processing.ResizeMode.Max
                    }));
                using (MemoryStream ms = new MemoryStream()) {
                    image.SaveAsJpeg(ms, new JpegEncoder() { Quality = quality });
                    imageBytes = ms.ToArray();
                }
            }
            // The output is always JPEG after re-encoding, so the prefix computed earlier is
            // ignored here.
            return "data:image/jpeg;base64," + Convert.ToBase64String(imageBytes);
        }
        catch (System.Exception ex) {
            return "Failed: " + ex.Message;
        }

    }

}

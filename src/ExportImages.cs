/*
 * Exports the pictogram tree once into a folder under persistent data. Each non-custom pictogram
 * becomes a JPG. A pictogram with children also becomes a folder that holds a "folder <name>"
 * image, and the walk recurses into it. Every image is flattened onto white and then overlaid with
 * the logo texture. After the walk ends, an info text file records the counts and size, followed
 * by an indented listing of the folder tree that was produced.
 */
using System.Collections;
using System.Collections.Generic;
using PELVIREX;
using System.IO;
using UnityEngine;

public class ExportImages : MonoBehaviour
{
    static ExportImages instance;
    public static ExportImages Instance
    {
        get
        {
            if (instance == null)
            {
                // FindObjectsOfTypeAll also finds inactive objects; indexing [0] throws if no
                // ExportImages exists.
                instance = Resources.FindObjectsOfTypeAll(typeof(ExportImages))[0] as ExportImages;
            }
            return instance;
        }
    }

    /// <summary>
    /// count is the number of JPGs written, while uniqList holds distinct pictogram ids, so an id
    /// that appears under several parents is counted once.
    /// </summary>
    int count;
    List<int> uniqList = new List<int>();

    public Texture2D logo;
    Color32[] logoColors;

    /// <summary>
    /// sizetype chooses which stored source image is read; the size string is only written into the
    /// info file.
    /// </summary>
    ImageUtility.ImageSize sizetype = ImageUtility.ImageSize._400;
    int intSize = 400;
    string size = "400";

    void Start()
    {
        // The logo pixels are cached once because PutImage samples them for every pixel of every
        // image.
        logoColors = logo.GetPixels32();
        StartCoroutine(PreparePack());
    }
    IEnumerator PreparePack()
    {
        Debug.Log("STARTED");
        string symPath = Path.Combine(Application.persistentDataPath, "symbole CYRORIX");
        // The export only runs when the folder is missing; if it already exists, the coroutine
        // ends without writing anything.
        if (!Directory.Exists(symPath))
        {
            Directory.CreateDirectory(symPath);
            // Pictogram 0 is the root. The whole recursive walk finishes before the info file is
            // written, so the counts are final.
            yield return StartCoroutine(CreateDirsForPics(symPath, 0));
        }
        else yield break;

        // The info file is created inside symPath before the listing is made, so it appears in its
        // own listing.
        string infopath = Path.Combine(symPath, "symbole - informacje.txt");
        File.AppendAllText(infopath, string.Format("\nIlość unikalnych symboli: {0}", uniqList.Count));
        File.AppendAllText(infopath, string.Format("\nIlość elementów: {0}", count));
        File.AppendAllText(infopath, string.Format("\nRozmiar: {0}x{1}", size, size));
        File.AppendAllText(infopath, "\nKolor: kolorowe");
        File.AppendAllText(infopath, "\nTło: białe");
        File.AppendAllText(infopath, "\n");
        File.AppendAllText(infopath, "\n");
        File.AppendAllText(infopath, "\nZawartość paczki:");
        File.AppendAllText(infopath, "\n");

        FillDirToInfFile(infopath, new DirectoryInfo(symPath));

        yield return null;
    }

    /// <summary>
    /// At each level, files are listed before subdirectories, with one tab per depth; entries at
    /// depth 2 get two leading tabs.
    /// </summary>
    void FillDirToInfFile(string infopath, DirectoryInfo dinfo, int deepth = 0)
    {
        string separator = new string('\t',deepth);
        foreach (var item in dinfo.GetFiles())
        {
            File.AppendAllText(infopath, string.Format("\n{0}{1}", separator, item.Name));
        }
        foreach (var item in dinfo.GetDirectories())
        {
            File.AppendAllText(infopath, string.Format("\n{0}{1}", separator, item.Name));
            FillDirToInfFile(infopath,item,deepth+1);
        }
    }

    IEnumerator CreateDirsForPics(string path, int picID)
    {
        foreach (var id in Data.pictograms[picID].Children)
        {
            // Yields one frame per child, which spreads the export over many frames.
            yield return null;
            var pict = Data.pictograms[id];
            if (!pict.IsCustom())
            {
                // Slashes would act as path separators and "?" is not allowed in Windows file
                // names, so "Tak/Nie?" becomes "tak lub nie".
                string name = pict.GetName().ToLower();
                name = name.Replace("\\", " lub ");
                name = name.Replace("/", " lub ");
                name = name.Replace("?", "");
                string newPath = Path.Combine(path, name);
                if (pict.HasChildren())
                {
                    if (!Directory.Exists(newPath))
                        Directory.CreateDirectory(newPath);
                    // A folder pictogram's own image is stored inside its directory, next to its
                    // children.
                    PutImage(Path.Combine(newPath, string.Format("folder {0}", name)), pict);
                    yield return StartCoroutine(CreateDirsForPics(newPath, id));
                }
                else
                {
                    PutImage(newPath, pict);
                }
            }
        }

    }

    /// <summary>
    /// fullPath comes without an extension; ".jpg" is appended below.
    /// </summary>
    void PutImage(string fullPath, Pictogram pictogram)
    {
        var image = pictogram.GetImage();
        if (!string.IsNullOrEmpty(image))
        {
            if (!uniqList.Contains(pictogram.id))
            {
                uniqList.Add(pictogram.id);
            }

            byte[] bytes = IO.BytesFromFile(ImageUtility.GetBestImagePath(image,sizetype));
            Texture2D tex = new Texture2D(2, 2);
            // LoadImage resizes the 2x2 placeholder to the size of the decoded image.
            tex.LoadImage(bytes);
            Color32[] pixels = tex.GetPixels32();
            for (int i = 0; i < pixels.Length; i++)
            {
                // Composites over white. For alpha 128 (about 0.502) and r 200: 0.502*200 +
                // 255*0.498 ≈ 227.
                float alpha = pixels[i].a / 255f;
                float white = 255f * (1f - alpha);
                pixels[i].r = (byte)(alpha * pixels[i].r + white);
                pixels[i].g = (byte)(alpha * pixels[i].g + white);
                pixels[i].b = (byte)(alpha * pixels[i].b + white);

                // Nearest-neighbour scaling of the logo. For a 400x400 image and a 100x100 logo,
                // i=4005 gives x=5*100/400=1 and y=10*100/400=2, so the index is 2*100+1=201.
                Color32 logoColor = logoColors[i % tex.width * logo.width / tex.width + i / tex.width * logo.height / tex.height * logo.width];
                alpha = logoColor.a / 255f;
                float k = 1 - alpha;
                pixels[i].r = (byte)(alpha * logoColor.r + k * pixels[i].r);
                pixels[i].g = (byte)(alpha * logoColor.g + k * pixels[i].g);
                pixels[i].b = (byte)(alpha * logoColor.b + k * pixels[i].b);
                // Made fully opaque because the JPG output stores no alpha.
                pixels[i].a = 255;
            }
            tex.SetPixels32(pixels);
            tex.Apply();

            fullPath = string.Format("{0}{1}", fullPath, ".jpg");
            Debug.Log(string.Format("{0}{1}", ++count, fullPath));
            IO.SaveToFile(fullPath, tex.EncodeToJPG(100));
            // Destroys the temporary texture on each call so textures don't pile up during the
            // walk.
            Destroy(tex);
        }
        else
        {
            Debug.Log(string.Format("{0} is null", image));
        }
    }
}

namespace AppThis.ModePictures;

#if ANDROID
using AppAndroid = Android.App;
#endif

using System.Xml.Serialization;


// data oblasti obrázku, u které zaznamenávám pozici myši
internal class DataAreaPict
{
    public Rect rect;
    public string TextToSpeak { get; set; }
}

/*
 * Internal contract for loading a Unity asset of type T by key and language code.
 */
namespace SmartLocalization
{
    internal interface ILocalizedAssetLoader
    {

        T LoadAsset<T>( string assetKey, string languageCode )
                    where T : UnityEngine.Object;
    }
}

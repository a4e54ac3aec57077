// Stand-in for the program's own string decoder, which is not part of this source.
// It decodes nothing: Decode hands back the string it is given, unchanged, so the
// hidden strings (the update address among them) do not hold their real values.
namespace GeoTagRemover
{
    static class StringDecoder
    {
        public static string Decode(string encoded)
        {
            return encoded;
        }
    }
}

/*
 * Pairs a field name with that field's binary content as bytes.
 */
using System;

namespace SilverToolSync
{
    public class GestionTailleChampBlob
    {
        public String                       nomChamp;
        public byte[]                       contenuBlob;
    }

}

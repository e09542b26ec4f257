/*
 * Carries an image's id, hash and raw bytes; the byte array is kept by reference as passed.
 */
using System;

namespace DorvaLin.Core.Watch.Content
{
    public class WatchImage
    {
        public String Id { get; }
        public String Hash { get; }
        public Byte[] Image { get; }

        public WatchImage(String id, String hash, Byte[] image)
        {
            Id = id;
            Hash = hash;
            Image = image;
        }
    }
}

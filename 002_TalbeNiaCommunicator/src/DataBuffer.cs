/*
 * Keeps a fixed-size byte array that is filled one byte at a time from index 0, and tracks the
 * index of the last byte written so every read can be checked against what has been stored. Write
 * appends until the array is full and Clear rewinds to empty. The Read methods copy out the head,
 * a slice at an offset, or the tail that ends at the last written byte.
 */
using System;

namespace TalbeNia.Communicator
{
    public class DataBuffer
    {
        #region Field

        /// <summary>
        /// Backing store whose length, fixed at construction, is the capacity; Clear leaves the old
        /// bytes in place until they are overwritten.
        /// </summary>
        private byte[] _buffer;
        /// <summary>
        /// Index of the last byte written, -1 when empty, so UsedLength is 0 when empty and 3 after
        /// three writes.
        /// </summary>
        private int _position;

        #endregion

        #region Property

        public int UsedLength
        {
            get { return _position + 1; }
        }

        public int Size
        {
            get { return _buffer.Length; }
        }

        #endregion

        #region Constructor

        public DataBuffer(int bufferSize)
        {
            _buffer = new byte[bufferSize];
            _position = -1;
        }

        #endregion
        
        #region Method

        public void Clear()
        {
            _position = -1;
        }
        /// <summary>
        /// Copies the first length bytes from index 0; with 3 bytes stored, Read(2) returns bytes 0
        /// and 1 and Read(4) throws.
        /// </summary>
        public byte[] Read(int length)
        {
            if (length > UsedLength)
            {
                throw new ApplicationException("Fail to try reading more than stored");
            }

            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = _buffer[i];
            }

            return data;
        }
        /// <summary>
        /// Copies length bytes starting at offset, and offset + length must not exceed UsedLength;
        /// with 5 stored, Read(3, 2) returns bytes 3 and 4 and Read(4, 2) throws.
        /// </summary>
        public byte[] Read(int offset, int length)
        {
            if (offset + length > UsedLength)
            {
                throw new ApplicationException("Offset is long than length");
            }

            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = _buffer[offset + i];
            }

            return data;
        }
        /// <summary>
        /// Copies the last length bytes, ending at the last byte written; with 5 stored (_position
        /// 4) and length 2, the start is 4 - 2 + 1 = 3, so bytes 3 and 4 are returned.
        /// </summary>
        public byte[] ReadUntilPosition(int length)
        {
            if (length > UsedLength)
            {
                throw new ApplicationException("Fail to try reading more than stored");
            }

            int startPosition = _position - length + 1;
            byte[] data = new byte[length];

            for (int i = 0; i < length; i++)
            {
                data[i] = _buffer[startPosition + i];
            }

            return data;
        }
        /// <summary>
        /// The byte written at index.
        /// </summary>
        public byte ReadByte(int index)
        {
            return _buffer[index];
        }

        /// <summary>
        /// True when data holds exactly the bytes stored.
        /// </summary>
        public bool Compare(byte[] data)
        {
            // A length mismatch rejects at once, so an empty array matches only an empty buffer.
            if (data.Length != UsedLength) return false;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != _buffer[i]) return false;
            }
            return true;
        }

        public bool Write(byte data)
        {            
            // When the next index equals the array length the buffer is full: nothing is stored,
            // the position stays and false is returned.
            int writablePosition = _position + 1;

            if (writablePosition == _buffer.Length)
            {
                return false;
            }
            else
            {
                _buffer[writablePosition] = data;
                _position = writablePosition;
                return true;
            }
        }

        #endregion
    }
}

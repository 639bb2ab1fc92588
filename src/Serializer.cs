using System;
using System.IO;
using System.Text;

namespace GALRANIA.Common {
    //! Write values as lines of UTF-8 text.
    internal class Serializer : IDisposable {
        private readonly StreamWriter  writer;

        internal Serializer(Stream  stream)
        {
            writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true);
            writer.AutoFlush = true;
        }

        //! Write one value as a line.
        internal void  Write(string  value)
        {
            writer.WriteLine(value);
        }

        public void  Dispose()
        {
            writer.Dispose();
        }
    }

    //! Read back the values of a Serializer, in order.
    internal class Deserializer : IDisposable {
        private readonly StreamReader  reader;

        internal Deserializer(Stream  stream)
        {
            reader = new StreamReader(stream, Encoding.UTF8, false, 1024, true);
        }

        //! Read one value.
        /*!
          <return>The value, null past the end.</return>
        */
        internal string  Read()
        {
            return reader.ReadLine();
        }

        public void  Dispose()
        {
            reader.Dispose();
        }
    }
}

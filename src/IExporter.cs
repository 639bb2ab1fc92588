using System;
using System.IO;

namespace GALRANIA.Common {
    //! An exporter plug-in, found in the Exporters directory.
    public interface IExporter {
        /// <summary>
        /// Key under which this exporter's settings bytes are saved and restored.
        /// </summary>
        Guid  Id { get; }

        string  Name { get; }

        void  SerializeSettings(Stream  stream);

        void  DeserializeSettings(Stream  stream);
    }
}

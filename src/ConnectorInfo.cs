using System;

namespace GALRANIA.Common {
    //! Name and Guid of an export connector.
    internal class ConnectorInfo {
        internal ConnectorInfo(string  name, Guid  id)
        {
            Name = name;
            Id = id;
        }

        internal string  Name { get; private set; }

        internal Guid  Id { get; private set; }
    }
}

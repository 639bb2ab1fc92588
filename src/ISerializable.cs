namespace GALRANIA.Common {
    //! Settings of a connector that can be copied and pasted as text.
    internal interface ISerializable {
        //! Label written in the clipboard header.
        string  Label { get; }

        //! Type written in the clipboard header.
        string  TypeId { get; }

        //! Write the settings.
        void  Serialize(Serializer  serializer);

        //! Read the settings.
        /*!
          <return>The settings read.</return>
        */
        ISerializable  Deserialize(Deserializer  deserializer);
    }
}

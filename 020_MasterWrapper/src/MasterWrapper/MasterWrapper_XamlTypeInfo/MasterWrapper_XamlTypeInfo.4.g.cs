namespace MasterWrapper.MasterWrapper_XamlTypeInfo;

delegate object Activator();
delegate void AddToCollection(object instance, object item);
delegate void AddToDictionary(object instance, object key, object item);
delegate object BoxInstanceMethod(object instance);
delegate object CreateFromStringMethod(string args);
delegate object Getter(object instance);
delegate void Setter(object instance, object value);
delegate void StaticInitializer();

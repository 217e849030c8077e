using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TalsaRa
{
    public sealed class Plugin : MarshalByRefObject, IDisposable
    {

        /// <summary>
        /// Инициализирует новый экземпляр класса TalsaRa.Plugin.
        /// </summary>
        private Plugin()
        { }

        private RemotePlugin remotePlugin;

        private AppDomain domain;

        /// <summary>
        /// Загружает определенный тип из сборки.
        /// </summary>
        /// <param name="fileName">Имя файла сборки.</param>
        /// <param name="sourceType">Загружаемый тип.</param>
        /// <param name="currentDomain">Загружать плагин в рамках текущего домена или в новом.</param>
        /// <returns>Объект плагина.</returns>
        public static Plugin Load(string fileName, Type sourceType, bool currentDomain)
        {
            AppDomain domain = currentDomain ? AppDomain.CurrentDomain : AppDomain.CreateDomain(Path.GetFileNameWithoutExtension(fileName));
            RemotePlugin rp = currentDomain ? new RemotePlugin() : (RemotePlugin)domain.CreateInstanceAndUnwrap(Assembly.GetAssembly(typeof(RemotePlugin)).FullName, typeof(RemotePlugin).FullName);
            rp.LoadAssembly(fileName, sourceType);
            return new Plugin() { remotePlugin = rp, domain = domain };
        }

        /// <summary>
        /// Получит имя класса, наследуемого от базового.
        /// </summary>
        /// <param name="typeName">Поиск типа (по полному имени или по имени без пространства имён).</param>
        /// <returns>Если тип присутствующей в библиотеке, то имя класса так указываемого в базовом классе.</returns>
        public string GetBaseGenericArguments(string typeName)
        {
            return remotePlugin.GetBaseGenericArguments(typeName);
        }

        /// <summary>
        /// Получит список типов, содержащихся в загруженной сборке.
        /// </summary>
        /// <param name="isFullName">Указанное значение ложь, имя типа возвращаются без имени пространства имён.</param>
        /// <returns>Список типов.</returns>
        public string[] GetTypes(bool isFullName = false)
        {
            return remotePlugin.GetTypes(isFullName);
        }

        /// <summary>
        /// Проверит, является ли требуемым тип в указанной сборке.
        /// </summary>
        /// <param name="typeName">Поиск типа (по полному имени или по имени без пространства имён).</param>
        /// <returns>Если тип присутствующей в библиотеке, то истна.</returns>
        public bool HasType(string typeName)
        {
            return remotePlugin.HasType(typeName);
        }

        /// <summary>
        /// Проверит, есть ли в указанном типе необходимый метод.
        /// </summary>
        /// <param name="typeName">Проверяемый тип (по полному имени или по имени без пространства имён).</param>
        /// <param name="methodName">Поиск метода по его имени.</param>
        /// <returns>Если метод присутствует в типе, то истина.</returns>
        public bool HasMethod(string typeName, string methodName)
        {
            return remotePlugin.HasMethod(typeName, methodName);
        }

        /// <summary>
        /// Проверит, есть ли в указанном типе необходимое свойство.
        /// </summary>
        /// <param name="typeName">Проверяемый тип (по полному имени или по имени без пространства имён).</param>
        /// <param name="propertyName">Поиск свойства по его имени.</param>
        /// <returns>Если свойство присутствует в типе, то истина.</returns>
        public bool HasProperty(string typeName, string propertyName)
        {
            return remotePlugin.HasProperty(typeName, propertyName);
        }

        /// <summary>
        /// Создаст объект указанного типа.
        /// </summary>
        /// <param name="typeName">Создаваемый тип (по полному имени или по имени без пространства имён).</param>
        /// <param name="args">Аргументы конструктора.</param>
        /// <returns>Экземпляр созданного типа.</returns>
        public MarshalByRefObject CreateInstance(String typeName, params object[] args)
        {
            return remotePlugin.CreateInstance(typeName, args);
        }

        /// <summary>
        /// Вызовет метод указанного объекта.
        /// </summary>
        /// <param name="typeName">Создаваемый тип (по полному имени или по имени без пространства имён).</param>
        /// <param name="methodName">Вызываемый метод (по полному имени или по имени без пространства имён).</param>
        /// <param name="target">Объект вызова метода.</param>
        /// <param name="args">Аргументы конструктора.</param>
        /// <returns>Возвращаемый результат выполнения метода.</returns>
        public object InvokeMethod(string typeName, string methodName, object target, params object[] args)
        {
            return remotePlugin.InvokeMethod(typeName, methodName, target, args);
        }

        /// <summary>
        /// Вернёт значение указанного свойства.
        /// </summary>
        /// <param name="typeName">Название класса, в данным свойством (по полному имени или по имени без пространства имён).</param>
        /// <param name="propertyName">Вызываемое свойство (по полному имени или по имени без пространства имён).</param>
        /// <param name="target">Объект вызова свойства.</param>
        /// <param name="args">Аргументы свойства (если это индексатор).</param>
        /// <returns>Возвращаемый результат значения свойства.</returns>
        public object InvokeProperty(string typeName, string propertyName, object target, object[] args)
        {
            return remotePlugin.InvokeProperty(typeName, propertyName, target, args);
        }

        public bool IsEmpty { get { return remotePlugin.IsEmpty; } }

        public string Name { get { return remotePlugin.Name; } }

        public void Dispose()
        {
            Unload();
        }

        /// <summary>
        /// Выгрузит домен плагина из потока вызывающего: поток, работающий внутри домена, прерывается вместе с ним.
        /// </summary>
        public void Unload()
        {
            if (domain != null && !domain.IsDefaultAppDomain() && !domain.IsFinalizingForUnload())
            {
                AppDomain.Unload(domain);
            }
        }

        private class RemotePlugin : MarshalByRefObject
        {

            public RemotePlugin()
            { }

            /// <summary>
            /// Вернёт массив объектов-типов загруженной сборки.
            /// </summary>
            private Type[] Types { get; set; }

            public string Name { get; private set; }

            /// <summary>
            /// Загружает определенный тип из сборки.
            /// </summary>
            /// <param name="fileName">Имя файла сборки.</param>
            /// <param name="sourceType">Загружаемый тип.</param>
            public void LoadAssembly(string fileName, Type sourceType)
            {
                Assembly assembly = Assembly.LoadFrom(fileName);
                var list = new List<Type>();
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsClass && !type.IsAbstract)
                    {
                        bool isInterface = false;
                        Type[] types = type.GetInterfaces();
                        foreach (Type t in types)
                        {
                            if (t.Equals(sourceType))
                            {
                                isInterface = true;
                                break;
                            }
                        }
                        if (isInterface || type.IsSubclassOf(sourceType) || type.Equals(sourceType))
                        {
                            list.Add(type);
                        }
                    }
                }
                Types = list.ToArray();

                Name = Path.GetFileNameWithoutExtension(fileName);
            }

            /// <summary>
            /// Получит имя класса, наследуемого от базового.
            /// </summary>
            /// <param name="typeName">Поиск типа (по полному имени или по имени без пространства имён).</param>
            /// <returns>Если тип присутствующей в библиотеке, то имя класса так указываемого в базовом классе.</returns>
            public string GetBaseGenericArguments(string typeName)
            {
                foreach (Type type in Types)
                    if (type.FullName == typeName || type.Name == typeName)
                        return type.BaseType.GetGenericArguments()[0].Name;
                return string.Empty;
            }

            /// <summary>
            /// Получит список типов, содержащихся в загруженной сборке.
            /// </summary>
            /// <param name="isFullName">Указанное значение ложь, имя типа возвращаются без имени пространства имён.</param>
            /// <returns>Список типов.</returns>
            public string[] GetTypes(bool isFullName = false)
            {
                var list = new List<string>();
                foreach (Type type in Types)
                    list.Add(isFullName ? type.FullName : type.Name);
                return list.ToArray();
            }

            private Type GetTypeByName(string typeName)
            {
                foreach (Type type in Types)
                    if (type.FullName == typeName || type.Name == typeName)
                        return type;
                return null;
            }

            /// <summary>
            /// Проверит, является ли требуемым тип в указанной сборке.
            /// </summary>
            /// <param name="typeName">Поиск типа (по полному имени или по имени без пространства имён).</param>
            /// <returns>Если тип присутствующей в библиотеке, то истна.</returns>
            public bool HasType(string typeName)
            {
                foreach (Type type in Types)
                    if (type.FullName == typeName || type.Name == typeName)
                        return true;
                return false;
            }

            /// <summary>
            /// Проверит, есть ли в указанном типе необходимый метод.
            /// </summary>
            /// <param name="typeName">Проверяемый тип (по полному имени или по имени без пространства имён).</param>
            /// <param name="methodName">Поиск метода по его имени.</param>
            /// <returns>Если метод присутствует в типе, то истина.</returns>
            public bool HasMethod(string typeName, string methodName)
            {
                Type type = GetTypeByName(typeName);
                return !(type.GetMethod(methodName) == null);
            }

            /// <summary>
            /// Проверит, есть ли в указанном типе необходимое свойство.
            /// </summary>
            /// <param name="typeName">Проверяемый тип (по полному имени или по имени без пространства имён).</param>
            /// <param name="propertyName">Поиск свойства по его имени.</param>
            /// <returns>Если свойство присутствует в типе, то истина.</returns>
            public bool HasProperty(string typeName, string propertyName)
            {
                Type type = GetTypeByName(typeName);
                return !(type.GetProperty(propertyName) == null);
            }

            /// <summary>
            /// Создаст объект указанного типа.
            /// </summary>
            /// <param name="typeName">Создаваемый тип (по полному имени или по имени без пространства имён).</param>
            /// <param name="args">Аргументы конструктора.</param>
            /// <returns>Экземпляр созданного типа.</returns>
            public MarshalByRefObject CreateInstance(String typeName, object[] args)
            {
                Type type = GetTypeByName(typeName);
                return Activator.CreateInstance(type, args) as MarshalByRefObject;
            }

            /// <summary>
            /// Вызовет метод указанного объекта.
            /// </summary>
            /// <param name="typeName">Создаваемый тип (по полному имени или по имени без пространства имён).</param>
            /// <param name="methodName">Вызываемый метод (по полному имени или по имени без пространства имён).</param>
            /// <param name="target">Объект вызова метода.</param>
            /// <param name="args">Аргументы конструктора.</param>
            /// <returns>Возвращаемый результат выполнения метода.</returns>
            public object InvokeMethod(string typeName, string methodName, object target, object[] args)
            {
                Type type = GetTypeByName(typeName);
                return type.GetMethod(methodName).Invoke(target, args);
            }

            /// <summary>
            /// Вернёт значение указанного свойства.
            /// </summary>
            /// <param name="typeName">Название класса, в данным свойством (по полному имени или по имени без пространства имён).</param>
            /// <param name="propertyName">Вызываемое свойство (по полному имени или по имени без пространства имён).</param>
            /// <param name="target">Объект вызова свойства.</param>
            /// <param name="args">Аргументы свойства (если это индексатор).</param>
            /// <returns>Возвращаемый результат значения свойства.</returns>
            public object InvokeProperty(string typeName, string propertyName, object target, object[] args)
            {
                Type type = GetTypeByName(typeName);
                return type.GetProperty(propertyName).GetValue(target, args);
            }

            public bool IsEmpty { get { return Types.Length == 0; } }



            public string GetBaseGenericArguments()
            {
                if (Types.Length > 0)
                    return Types[0].BaseType.GetGenericArguments()[0].Name;
                return string.Empty;
            }

            public bool HasMethod(string methodName)
            {
                foreach (Type type in Types)
                {
                    if (type.GetMethod(methodName) != null)
                        return true;
                }
                return false;
            }

            public bool HasProperty(string propertyName)
            {
                foreach (Type type in Types)
                {
                    if (type.GetProperty(propertyName) != null)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Создаст объект первого попавшегося в сборке подходящего по наследованию типа.
            /// </summary>
            /// <param name="args">Аргументы конструктора.</param>
            /// <returns>Экземпляр созданного типа.</returns>
            public MarshalByRefObject CreateInstance(object[] args)
            {
                return Activator.CreateInstance(Types[0], args) as MarshalByRefObject;
            }

            /// <summary>
            /// Вызовет метод указанного объекта.
            /// </summary>
            /// <param name="methodName">Вызываемый метод (по полному имени или по имени без пространства имён).</param>
            /// <param name="target">Объект вызова метода.</param>
            /// <param name="args">Аргументы конструктора.</param>
            /// <returns>Возвращаемый результат выполнения метода.</returns>
            public object InvokeMethod(string methodName, object target, object[] args)
            {
                foreach (Type type in Types)
                {
                    if (type.GetMethod(methodName) != null)
                        return type.GetMethod(methodName).Invoke(target, args);
                }
                return null;
            }

            /// <summary>
            /// Вернёт значение указанного свойства.
            /// </summary>
            /// <param name="propertyName">Вызываемое свойство (по полному имени или по имени без пространства имён).</param>
            /// <param name="target">Объект вызова свойства.</param>
            /// <param name="args">Аргументы свойства (если это индексатор).</param>
            /// <returns>Возвращаемый результат значения свойства.</returns>
            public object InvokeProperty(string propertyName, object target, object[] args)
            {
                foreach (Type type in Types)
                {
                    if (type.GetProperty(propertyName) != null)
                        return type.GetProperty(propertyName).GetValue(target, args);
                }
                return null;
            }
        }

    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DocOrg;

namespace DrawLib
{
    /// <summary>
    /// Binds only the types that drawing documents and the program's packets hold, and refuses any other type, so
    /// that a file or a packet from elsewhere cannot make the deserializer build objects of other types.
    /// </summary>
    public sealed class DrawBinder : SerializationBinder
    {
        /// <summary>
        /// Framework types that documents and packets hold, besides primitives: arrays of admitted types, lists and
        /// the documents' tag dictionary are admitted with them.
        /// </summary>
        static readonly Type[] frameworkTypes = new Type[] {
            typeof(object), typeof(string), typeof(Color), typeof(Point), typeof(PointF), typeof(Size), typeof(SizeF),
            typeof(Rectangle), typeof(RectangleF), typeof(Font), typeof(FontStyle), typeof(GraphicsUnit),
            typeof(DashStyle), typeof(FillMode), typeof(SmoothingMode), typeof(InterpolationMode),
            typeof(List<>), typeof(Dictionary<,>), EqualityComparer<string>.Default.GetType() };

        /// <summary>
        /// Assemblies whose own types are admitted.
        /// </summary>
        readonly Assembly[] assemblies;

        /// <summary>
        /// Assemblies in which a name is resolved: the admitted ones and the framework's, so no other assembly is loaded.
        /// </summary>
        readonly Assembly[] known;

        /// <summary>
        /// Admits the types of DrawLib, of DocOrg and of the given assemblies.
        /// </summary>
        public DrawBinder(params Assembly[] assemblies)
        {
            this.assemblies = assemblies.Concat(new Assembly[] { typeof(DrawDoc).Assembly, typeof(Document).Assembly }).ToArray();
            known = this.assemblies.Concat(new Assembly[] { typeof(object).Assembly, typeof(Color).Assembly }).ToArray();
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, name => known.FirstOrDefault(a => a.GetName().Name == name.Name), null, false);
            if (type == null || !IsAdmitted(type))
                throw new SerializationException("Type " + typeName + ", " + assemblyName + " is not allowed here.");
            return type;
        }

        bool IsAdmitted(Type type)
        {
            if (type.IsPrimitive || Array.IndexOf(frameworkTypes, type) >= 0)
                return true;
            if (type.IsArray)
                return IsAdmitted(type.GetElementType());
            if (type.IsGenericType)
                return Array.IndexOf(frameworkTypes, type.GetGenericTypeDefinition()) >= 0 && type.GetGenericArguments().All(IsAdmitted);
            return Array.IndexOf(assemblies, type.Assembly) >= 0;
        }
    }
}

// Stand-in for ESRI ArcObjects, namespace ESRI.ArcGIS.Carto: a map as a list of named feature and raster layers.
// Not the engine: the host builds the mine map with these plain constructors.
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer { string Name { get; } }

    public interface ILayerExtensions { }

    public interface IFeatureLayer : ILayer { IFeatureClass FeatureClass { get; } }

    public interface IRasterLayer : ILayer { IRaster Raster { get; } }

    public interface IMap
    {
        int LayerCount { get; }
        ILayer get_Layer(int index);
    }

    public class MapClass : IMap
    {
        private readonly List<ILayer> m_Layers = new List<ILayer>();

        public int LayerCount { get { return m_Layers.Count; } }
        public ILayer get_Layer(int index) { return m_Layers[index]; }
        public void AddLayer(ILayer layer) { m_Layers.Add(layer); }
    }

    public class FeatureLayerClass : IFeatureLayer
    {
        public FeatureLayerClass(string name, IFeatureClass featureClass) { Name = name; FeatureClass = featureClass; }

        public string Name { get; private set; }
        public IFeatureClass FeatureClass { get; private set; }
    }

    public class RasterLayerClass : IRasterLayer, ILayerExtensions
    {
        public RasterLayerClass(string name, IRaster raster) { Name = name; Raster = raster; }

        public string Name { get; private set; }
        public IRaster Raster { get; private set; }
    }
}

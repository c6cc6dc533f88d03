using FieldServiceApp.Models.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;


namespace FieldServiceEndpoints.Client.Test.Tests
{
    [TestClass]
    public class ModelTests
    {

        [TestMethod]
        public void CheckBoxEntityModel()
        {
            var checkBoxEntity = new CheckBoxEntity();

            Assert.IsNull(checkBoxEntity.CheckBoxEntityId);
            Assert.IsNull(checkBoxEntity.Name);
            Assert.IsNull(checkBoxEntity.Value);
        }


        [TestMethod]
        public void InputEntityModel()
        {
            var inputEntity = new InputEntity();

            Assert.IsNull(inputEntity.InputEntityId);
            Assert.IsNull(inputEntity.Name);
            Assert.IsNull(inputEntity.Password);
            Assert.IsNull(inputEntity.Value);
        }


        [TestMethod]
        public void LocationEntityModel()
        {
            var locationEntity = new LocationEntity();

            Assert.IsNull(locationEntity.LocationEntityId);
            Assert.IsNull(locationEntity.Name);
            Assert.AreEqual(0.0f, locationEntity.Longitude);
            Assert.AreEqual(0.0f, locationEntity.Latitude);
        }


        [TestMethod]
        public void LocationEntityHasCoords()
        {
            var locationEntity = new LocationEntity();
            Assert.IsFalse(locationEntity.HasCoords());

            locationEntity.TrySetCoordinates("13.336128", "52.535152");
            Assert.IsTrue(locationEntity.HasCoords());
            Assert.AreEqual(13.336128f, locationEntity.Longitude);
            Assert.AreEqual(52.535152f, locationEntity.Latitude);

            locationEntity.TrySetCoordinates("1", "2");
            Assert.IsTrue(locationEntity.HasCoords());
            Assert.AreEqual(1.0f, locationEntity.Longitude);
            Assert.AreEqual(2.0f, locationEntity.Latitude);

            locationEntity.TrySetCoordinates("-1", "-2");
            Assert.IsTrue(locationEntity.HasCoords());
            Assert.AreEqual(-1.0f, locationEntity.Longitude);
            Assert.AreEqual(-2.0f, locationEntity.Latitude);
        }
    }
}

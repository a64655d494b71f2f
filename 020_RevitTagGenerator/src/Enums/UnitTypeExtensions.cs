/*
 * Translates values of the UnitType enum into three kinds of related data: a catalog text, a
 * UnitGroup and a ParameterType. Each kind lives in its own private static dictionary keyed by
 * UnitType, built once when the class is first used. The three forward lookups are direct
 * dictionary reads. The reverse lookup, from catalog text back to UnitType, scans the catalog
 * table entry by entry. The tables share no state beyond their key type and have no required call
 * order, so each method can be used on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RevitTagGenerator.Enums
{
    /// <summary>
    /// Holds the three lookup tables and the extension methods that read them. Because the tables
    /// are built by collection initializers, which call Add, putting the same UnitType key into one
    /// table twice makes Add throw ArgumentException during type initialization. Every later use of
    /// any member of this class then fails with TypeInitializationException. The block headings
    /// inside the tables are only comments: the group a unit type reports comes from _utGroups
    /// alone. For example, UT_ForceScale sits under a Common heading in the catalog table but
    /// _utGroups gives it Structural, and UT_HVAC_ThermalMass sits under an HVAC heading but gives
    /// Energy.
    /// </summary>
    public static class UnitTypeExtensions
    {
        /// <summary>
        /// Revit's Catalog string for each UnitType entry
        /// </summary>
        private static readonly Dictionary<UnitType, string> _utToCatalog = new Dictionary<UnitType, string>()
        {
            /*Common Group*/
            { UnitType.UT_SheetLength, "LENGTH" },
            { UnitType.UT_SiteAngle, "ANGLE" },
            { UnitType.UT_ForceScale, "OTHER" },
            { UnitType.UT_LinearForceScale, "OTHER" },
            { UnitType.UT_AreaForceScale, "OTHER" },
            { UnitType.UT_MomentScale, "OTHER" },
            { UnitType.UT_LinearMomentScale, "OTHER" },
            { UnitType.UT_DecSheetLength, "LENGTH" },
            { UnitType.UT_Length, "LENGTH" },
            { UnitType.UT_Area, "AREA" },
            { UnitType.UT_Volume, "VOLUME" },
            { UnitType.UT_Angle, "ANGLE" },
            { UnitType.UT_Number, "OTHER" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_Density, "HVAC_DENSITY" },
            { UnitType.UT_HVAC_Energy, "HVAC_ENERGY" },
            { UnitType.UT_HVAC_Friction, "HVAC_FRICTION" },
            { UnitType.UT_HVAC_Power, "HVAC_POWER" },
            { UnitType.UT_HVAC_Power_Density, "HVAC_POWER_DENSITY" },
            { UnitType.UT_HVAC_Pressure, "HVAC_PRESSURE" },
            { UnitType.UT_HVAC_Temperature, "HVAC_TEMPERATURE" },
            { UnitType.UT_HVAC_Velocity, "HVAC_VELOCITY" },
            { UnitType.UT_HVAC_Airflow, "HVAC_AIR_FLOW" },
            { UnitType.UT_HVAC_DuctSize, "HVAC_DUCT_SIZE" },
            { UnitType.UT_HVAC_CrossSection, "HVAC_CROSS_SECTION" },
            { UnitType.UT_HVAC_HeatGain, "HVAC_HEAT_GAIN" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_Current, "ELECTRICAL_CURRENT" },
            { UnitType.UT_Electrical_Potential, "ELECTRICAL_POTENTIAL" },
            { UnitType.UT_Electrical_Frequency, "ELECTRICAL_FREQUENCY" },
            { UnitType.UT_Electrical_Illuminance, "ELECTRICAL_ILLUMINANCE" },
            { UnitType.UT_Electrical_Luminous_Flux, "ELECTRICAL_LUMINOUS_FLUX" },
            { UnitType.UT_Electrical_Power, "ELECTRICAL_POWER" },
            { UnitType.UT_HVAC_Roughness, "HVAC_ROUGHNESS" },

            /*Structural Group*/
            { UnitType.UT_Force, "FORCE" },
            { UnitType.UT_LinearForce, "LINEAR_FORCE" },
            { UnitType.UT_AreaForce, "AREA_FORCE" },
            { UnitType.UT_Moment, "MOMENT" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_Apparent_Power, "ELECTRICAL_APPARENT_POWER" },
            { UnitType.UT_Electrical_Power_Density, "ELECTRICAL_POWER_DENSITY" },

            /*Piping Group*/
            { UnitType.UT_Piping_Density, "PIPING_DENSITY" },
            { UnitType.UT_Piping_Flow, "PIPING_FLOW" },
            { UnitType.UT_Piping_Friction, "PIPING_FRICTION" },
            { UnitType.UT_Piping_Pressure, "PIPING_PRESSURE" },
            { UnitType.UT_Piping_Temperature, "PIPING_TEMPERATURE" },
            { UnitType.UT_Piping_Velocity, "PIPING_VELOCITY" },
            { UnitType.UT_Piping_Viscosity, "PIPING_VISCOSITY" },
            { UnitType.UT_PipeSize, "PIPE_SIZE" },
            { UnitType.UT_Piping_Roughness, "PIPING_ROUGHNESS" },

            /*Structural Group*/
            { UnitType.UT_Stress, "STRESS" },
            { UnitType.UT_UnitWeight, "UNIT_WEIGHT" },
            { UnitType.UT_ThermalExpansion, "THERMAL_EXPANSION_COEFFICIENT" },
            { UnitType.UT_LinearMoment, "LINEAR_MOMENT" },
            { UnitType.UT_ForcePerLength, "POINT_SPRING_COEFFICIENT" },
            { UnitType.UT_ForceLengthPerAngle, "ROTATIONAL_POINT_SPRING_COEFFICIENT" },
            { UnitType.UT_LinearForcePerLength, "LINEAR_SPRING_COEFFICIENT" },
            { UnitType.UT_LinearForceLengthPerAngle, "ROTATIONAL_LINEAR_SPRING_COEFFICIENT" },
            { UnitType.UT_AreaForcePerLength, "AREA_SPRING_COEFFICIENT" },

            /*Piping Group*/
            { UnitType.UT_Piping_Volume, "PIPING_VOLUME" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_Viscosity, "HVAC_VISCOSITY" },
            { UnitType.UT_HVAC_CoefficientOfHeatTransfer, "HVAC_COEFFICIENT_OF_HEAT_TRANSFER" },
            { UnitType.UT_HVAC_Airflow_Density, "HVAC_AIRFLOW_DENSITY" },

            /*Common Group*/
            { UnitType.UT_Slope, "SLOPE" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_Cooling_Load, "HVAC_COOLING_LOAD" },
            { UnitType.UT_HVAC_Cooling_Load_Divided_By_Area, "HVAC_COOLING_LOAD_DIVIDED_BY_AREA" },
            { UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume, "HVAC_COOLING_LOAD_DIVIDED_BY_VOLUME" },
            { UnitType.UT_HVAC_Heating_Load, "HVAC_HEATING_LOAD" },
            { UnitType.UT_HVAC_Heating_Load_Divided_By_Area, "HVAC_HEATING_LOAD_DIVIDED_BY_AREA" },
            { UnitType.UT_HVAC_Heating_Load_Divided_By_Volume, "HVAC_HEATING_LOAD_DIVIDED_BY_VOLUME" },
            { UnitType.UT_HVAC_Airflow_Divided_By_Volume, "HVAC_AIRFLOW_DIVIDED_BY_VOLUME" },
            { UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load, "HVAC_AIRFLOW_DIVIDED_BY_COOLING_LOAD" },
            { UnitType.UT_HVAC_Area_Divided_By_Cooling_Load, "HVAC_AREA_DIVIDED_BY_COOLING_LOAD" },
            { UnitType.UT_WireSize, "WIRE_SIZE" },
            { UnitType.UT_HVAC_Slope, "HVAC_SLOPE" },

            /*Piping Group*/
            { UnitType.UT_Piping_Slope, "PIPING_SLOPE" },

            /*Common Group*/
            { UnitType.UT_Currency, "CURRENCY" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_Efficacy, "ELECTRICAL_EFFICACY" },
            { UnitType.UT_Electrical_Wattage, "ELECTRICAL_WATTAGE" },
            { UnitType.UT_Color_Temperature, "COLOR_TEMPERATURE" },
            { UnitType.UT_Electrical_Luminous_Intensity, "ELECTRICAL_LUMINOUS_INTENSITY" },
            { UnitType.UT_Electrical_Luminance, "ELECTRICAL_LUMINANCE" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_Area_Divided_By_Heating_Load, "HVAC_AREA_DIVIDED_BY_HEATING_LOAD" },
            { UnitType.UT_HVAC_Factor, "HVAC_FACTOR" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_Temperature, "ELECTRICAL_TEMPERATURE" },
            { UnitType.UT_Electrical_CableTraySize, "CABLETRAY_SIZE" },
            { UnitType.UT_Electrical_ConduitSize, "CONDUIT_SIZE" },

            /*Structural Group*/
            { UnitType.UT_Reinforcement_Volume, "REINFORCEMENT_VOLUME" },
            { UnitType.UT_Reinforcement_Length, "REINFORCEMENT_LENGTH" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_Demand_Factor, "ELECTRICAL_DEMAND_FACTOR" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_DuctInsulationThickness, "HVAC_DUCT_INSULATION_THICKNESS" },
            { UnitType.UT_HVAC_DuctLiningThickness, "HVAC_DUCT_LINING_THICKNESS" },

            /*Piping Group*/
            { UnitType.UT_PipeInsulationThickness, "PIPE_INSULATION_THICKNESS" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_ThermalResistance, "HVAC_THERMAL_RESISTANCE" },
            { UnitType.UT_HVAC_ThermalMass, "HVAC_THERMAL_MASS" },

            /*Structural Group*/
            { UnitType.UT_Acceleration, "ACCELERATION" },
            { UnitType.UT_Bar_Diameter, "BAR_DIAMETER" },
            { UnitType.UT_Crack_Width, "CRACK_WIDTH" },
            { UnitType.UT_Displacement_Deflection, "DISPLACEMENT/DEFLECTION" },
            { UnitType.UT_Energy, "ENERGY" },
            { UnitType.UT_Structural_Frequency, "STRUCTURAL_FREQUENCY" },
            { UnitType.UT_Mass, "MASS" },
            { UnitType.UT_Mass_per_Unit_Length, "MASS_PER_UNIT_LENGTH" },
            { UnitType.UT_Moment_of_Inertia, "MOMENT_OF_INERTIA" },
            { UnitType.UT_Surface_Area, "SURFACE_AREA" },
            { UnitType.UT_Period, "PERIOD" },
            { UnitType.UT_Pulsation, "PULSATION" },
            { UnitType.UT_Reinforcement_Area, "REINFORCEMENT_AREA" },
            { UnitType.UT_Reinforcement_Area_per_Unit_Length, "REINFORCEMENT_AREA_PER_UNIT_LENGTH" },
            { UnitType.UT_Reinforcement_Cover, "REINFORCEMENT_COVER" },
            { UnitType.UT_Reinforcement_Spacing, "REINFORCEMENT_SPACING" },
            { UnitType.UT_Rotation, "ROTATION" },
            { UnitType.UT_Section_Area, "SECTION_AREA" },
            { UnitType.UT_Section_Dimension, "SECTION_DIMENSION" },
            { UnitType.UT_Section_Modulus, "SECTION_MODULUS" },
            { UnitType.UT_Section_Property, "SECTION_PROPERTY" },
            { UnitType.UT_Structural_Velocity, "VELOCITY" },
            { UnitType.UT_Warping_Constant, "WARPING_CONSTANT" },
            { UnitType.UT_Weight, "WEIGHT" },
            { UnitType.UT_Weight_per_Unit_Length, "WEIGHT_PER_UNIT_LENGTH" },

            /*Energy Group*/
            { UnitType.UT_HVAC_ThermalConductivity, "HVAC_THERMAL_CONDUCTIVITY" },
            { UnitType.UT_HVAC_SpecificHeat, "HVAC_SPECIFIC_HEAT" },
            { UnitType.UT_HVAC_SpecificHeatOfVaporization, "HVAC_SPECIFIC_HEAT_OF_VAPORIZATION" },
            { UnitType.UT_HVAC_Permeability, "HVAC_PERMEABILITY" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_Resistivity, "ELECTRICAL_RESISTIVITY" },

            /*Common Group*/
            { UnitType.UT_MassDensity, "MASS_DENSITY" },

            /*Structural Group*/
            { UnitType.UT_MassPerUnitArea, "MASS_PER_UNIT_AREA" },

            /*Piping Group*/
            { UnitType.UT_Pipe_Dimension, "PIPE_DIMENSION" },
            { UnitType.UT_PipeMass, "PIPE_MASS" },
            { UnitType.UT_PipeMassPerUnitLength, "PIPE_MASS_PER_UNIT_LENGTH" },

            /*HVAC Group*/
            { UnitType.UT_HVAC_TemperatureDifference, "HVAC_TEMPERATURE_DIFFERENCE" },

            /*Piping Group*/
            { UnitType.UT_Piping_TemperatureDifference, "PIPING_TEMPERATURE_DIFFERENCE" },

            /*Electrical Group*/
            { UnitType.UT_Electrical_TemperatureDifference, "ELECTRICAL_TEMPERATURE_DIFFERENCE" }
        };

        /// <summary>
        /// Returns the <see cref="UnitGroup"/> value for the matched UnitType entry
        /// </summary>
        private static readonly Dictionary<UnitType, UnitGroup> _utGroups = new Dictionary<UnitType, UnitGroup>()
        {
            /*Common*/
            { UnitType.UT_Length, UnitGroup.Common },
            { UnitType.UT_Area, UnitGroup.Common },
            { UnitType.UT_Volume, UnitGroup.Common },
            { UnitType.UT_Angle, UnitGroup.Common },
            { UnitType.UT_Number, UnitGroup.Common },
            { UnitType.UT_SheetLength, UnitGroup.Common },
            { UnitType.UT_SiteAngle, UnitGroup.Common },
            { UnitType.UT_Slope, UnitGroup.Common },
            { UnitType.UT_Currency, UnitGroup.Common },
            { UnitType.UT_MassDensity, UnitGroup.Common },
            { UnitType.UT_DecSheetLength, UnitGroup.Common },

            /*HVAC*/
            { UnitType.UT_HVAC_Density, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Friction, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Power, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Power_Density, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Pressure, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Temperature, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Velocity, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Airflow, UnitGroup.HVAC },
            { UnitType.UT_HVAC_DuctSize, UnitGroup.HVAC },
            { UnitType.UT_HVAC_CrossSection, UnitGroup.HVAC },
            { UnitType.UT_HVAC_HeatGain, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Viscosity, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Airflow_Density, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Cooling_Load, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Cooling_Load_Divided_By_Area, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Heating_Load, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Heating_Load_Divided_By_Area, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Heating_Load_Divided_By_Volume, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Airflow_Divided_By_Volume, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Area_Divided_By_Cooling_Load, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Slope, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Area_Divided_By_Heating_Load, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Factor, UnitGroup.HVAC },
            { UnitType.UT_HVAC_DuctInsulationThickness, UnitGroup.HVAC },
            { UnitType.UT_HVAC_DuctLiningThickness, UnitGroup.HVAC },
            { UnitType.UT_HVAC_Permeability, UnitGroup.Energy },
            { UnitType.UT_HVAC_Roughness, UnitGroup.HVAC },
            { UnitType.UT_HVAC_TemperatureDifference, UnitGroup.HVAC },
            { UnitType.UT_HVAC_ThermalMass, UnitGroup.Energy },

            /*Electrical*/
            { UnitType.UT_Electrical_Current, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Potential, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Frequency, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Illuminance, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Luminous_Flux, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Power, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Apparent_Power, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Power_Density, UnitGroup.Electrical },
            { UnitType.UT_WireSize, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Efficacy, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Wattage, UnitGroup.Electrical },
            { UnitType.UT_Color_Temperature, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Luminous_Intensity, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Luminance, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Temperature, UnitGroup.Electrical },
            { UnitType.UT_Electrical_CableTraySize, UnitGroup.Electrical },
            { UnitType.UT_Electrical_ConduitSize, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Demand_Factor, UnitGroup.Electrical },
            { UnitType.UT_Electrical_Resistivity, UnitGroup.Electrical },
            { UnitType.UT_Electrical_TemperatureDifference, UnitGroup.Electrical },

            /*Structural*/
            { UnitType.UT_Force, UnitGroup.Structural },
            { UnitType.UT_LinearForce, UnitGroup.Structural },
            { UnitType.UT_AreaForce, UnitGroup.Structural },
            { UnitType.UT_Moment, UnitGroup.Structural },
            { UnitType.UT_ForceScale, UnitGroup.Structural },
            { UnitType.UT_LinearForceScale, UnitGroup.Structural },
            { UnitType.UT_AreaForceScale, UnitGroup.Structural },
            { UnitType.UT_MomentScale, UnitGroup.Structural },
            { UnitType.UT_Stress, UnitGroup.Structural },
            { UnitType.UT_UnitWeight, UnitGroup.Structural },
            { UnitType.UT_ThermalExpansion, UnitGroup.Structural },
            { UnitType.UT_LinearMoment, UnitGroup.Structural },
            { UnitType.UT_LinearMomentScale, UnitGroup.Structural },
            { UnitType.UT_ForcePerLength, UnitGroup.Structural },
            { UnitType.UT_ForceLengthPerAngle, UnitGroup.Structural },
            { UnitType.UT_LinearForcePerLength, UnitGroup.Structural },
            { UnitType.UT_LinearForceLengthPerAngle, UnitGroup.Structural },
            { UnitType.UT_AreaForcePerLength, UnitGroup.Structural },
            { UnitType.UT_Structural_Velocity, UnitGroup.Structural },
            { UnitType.UT_Acceleration, UnitGroup.Structural },
            { UnitType.UT_Bar_Diameter, UnitGroup.Structural },
            { UnitType.UT_Crack_Width, UnitGroup.Structural },
            { UnitType.UT_Displacement_Deflection, UnitGroup.Structural },
            { UnitType.UT_Energy, UnitGroup.Structural },
            { UnitType.UT_Structural_Frequency, UnitGroup.Structural },
            { UnitType.UT_Mass, UnitGroup.Structural },
            { UnitType.UT_Mass_per_Unit_Length, UnitGroup.Structural },
            { UnitType.UT_Moment_of_Inertia, UnitGroup.Structural },
            { UnitType.UT_Surface_Area, UnitGroup.Structural },
            { UnitType.UT_Period, UnitGroup.Structural },
            { UnitType.UT_Pulsation, UnitGroup.Structural },
            { UnitType.UT_Reinforcement_Area, UnitGroup.Structural },
            { UnitType.UT_Reinforcement_Area_per_Unit_Length, UnitGroup.Structural },
            { UnitType.UT_Reinforcement_Cover, UnitGroup.Structural },
            { UnitType.UT_Reinforcement_Spacing, UnitGroup.Structural },
            { UnitType.UT_Rotation, UnitGroup.Structural },
            { UnitType.UT_Section_Area, UnitGroup.Structural },
            { UnitType.UT_Section_Dimension, UnitGroup.Structural },
            { UnitType.UT_Section_Modulus, UnitGroup.Structural },
            { UnitType.UT_Section_Property, UnitGroup.Structural },
            { UnitType.UT_Warping_Constant, UnitGroup.Structural },
            { UnitType.UT_Weight, UnitGroup.Structural },
            { UnitType.UT_Weight_per_Unit_Length, UnitGroup.Structural },
            { UnitType.UT_MassPerUnitArea, UnitGroup.Structural },
            { UnitType.UT_Reinforcement_Volume, UnitGroup.Structural },
            { UnitType.UT_Reinforcement_Length, UnitGroup.Structural },

            /*Energy*/
            { UnitType.UT_HVAC_Energy, UnitGroup.Energy },
            { UnitType.UT_HVAC_CoefficientOfHeatTransfer, UnitGroup.Energy },
            { UnitType.UT_HVAC_ThermalResistance, UnitGroup.Energy },
            { UnitType.UT_HVAC_ThermalConductivity, UnitGroup.Energy },
            { UnitType.UT_HVAC_SpecificHeat, UnitGroup.Energy },
            { UnitType.UT_HVAC_SpecificHeatOfVaporization, UnitGroup.Energy },

            /*Piping*/
            { UnitType.UT_Piping_Density, UnitGroup.Piping },
            { UnitType.UT_Piping_Flow, UnitGroup.Piping },
            { UnitType.UT_Piping_Friction, UnitGroup.Piping },
            { UnitType.UT_Piping_Pressure, UnitGroup.Piping },
            { UnitType.UT_Piping_Temperature, UnitGroup.Piping },
            { UnitType.UT_Piping_Velocity, UnitGroup.Piping },
            { UnitType.UT_Piping_Viscosity, UnitGroup.Piping },
            { UnitType.UT_PipeSize, UnitGroup.Piping },
            { UnitType.UT_Piping_Roughness, UnitGroup.Piping },
            { UnitType.UT_Piping_Volume, UnitGroup.Piping },
            { UnitType.UT_Piping_Slope, UnitGroup.Piping },
            { UnitType.UT_PipeInsulationThickness, UnitGroup.Piping },
            { UnitType.UT_Pipe_Dimension, UnitGroup.Piping },
            { UnitType.UT_PipeMass, UnitGroup.Piping },
            { UnitType.UT_PipeMassPerUnitLength, UnitGroup.Piping },
            { UnitType.UT_Piping_TemperatureDifference, UnitGroup.Piping }
        };

        /// <summary>
        /// Returns the <see cref="ParameterType"/> value for the matched UnitType entry
        /// </summary>
        private static readonly Dictionary<UnitType, ParameterType> _parameterTypes = new Dictionary<UnitType, ParameterType>
        {
            /*Common Group*/
            { UnitType.UT_ForceScale, ParameterType.Number},
            { UnitType.UT_LinearForceScale, ParameterType.Number},
            { UnitType.UT_AreaForceScale, ParameterType.Number},
            { UnitType.UT_MomentScale, ParameterType.Number},
            { UnitType.UT_LinearMomentScale, ParameterType.Number},
            { UnitType.UT_Length, ParameterType.Length},
            { UnitType.UT_SheetLength, ParameterType.Length},
            { UnitType.UT_Area, ParameterType.Area},
            { UnitType.UT_Volume, ParameterType.Volume},
            { UnitType.UT_Angle, ParameterType.Angle},
            { UnitType.UT_SiteAngle, ParameterType.Angle},
            { UnitType.UT_Number, ParameterType.Number},

            /*HVAC Group*/
            { UnitType.UT_HVAC_Density, ParameterType.HVACDensity},
            { UnitType.UT_HVAC_Energy, ParameterType.HVACEnergy},
            { UnitType.UT_HVAC_Friction, ParameterType.HVACFriction},
            { UnitType.UT_HVAC_Power, ParameterType.HVACPower},
            { UnitType.UT_HVAC_Power_Density, ParameterType.HVACPowerDensity},
            { UnitType.UT_HVAC_Pressure, ParameterType.HVACPressure},
            { UnitType.UT_HVAC_Temperature, ParameterType.HVACTemperature},
            { UnitType.UT_HVAC_Velocity, ParameterType.HVACVelocity},
            { UnitType.UT_HVAC_Airflow, ParameterType.HVACAirflow},
            { UnitType.UT_HVAC_DuctSize, ParameterType.HVACDuctSize},
            { UnitType.UT_HVAC_CrossSection, ParameterType.HVACCrossSection},
            { UnitType.UT_HVAC_HeatGain, ParameterType.HVACHeatGain},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Current, ParameterType.ElectricalCurrent},
            { UnitType.UT_Electrical_Potential, ParameterType.ElectricalPotential},
            { UnitType.UT_Electrical_Frequency, ParameterType.ElectricalFrequency},
            { UnitType.UT_Electrical_Illuminance, ParameterType.ElectricalIlluminance},
            { UnitType.UT_Electrical_Luminous_Flux, ParameterType.ElectricalLuminousFlux},
            { UnitType.UT_Electrical_Power, ParameterType.ElectricalPower},
            { UnitType.UT_HVAC_Roughness, ParameterType.HVACRoughness},

            /*Structural Group*/
            { UnitType.UT_Force, ParameterType.Force},
            { UnitType.UT_LinearForce, ParameterType.LinearForce},
            { UnitType.UT_AreaForce, ParameterType.AreaForce},
            { UnitType.UT_Moment, ParameterType.Moment},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Apparent_Power, ParameterType.ElectricalApparentPower},
            { UnitType.UT_Electrical_Power_Density, ParameterType.ElectricalPowerDensity},

            /*Piping Group*/
            { UnitType.UT_Piping_Density, ParameterType.PipingDensity},
            { UnitType.UT_Piping_Flow, ParameterType.PipingFlow},
            { UnitType.UT_Piping_Friction, ParameterType.PipingFriction},
            { UnitType.UT_Piping_Pressure, ParameterType.PipingPressure},
            { UnitType.UT_Piping_Temperature, ParameterType.PipingTemperature},
            { UnitType.UT_Piping_Velocity, ParameterType.PipingVelocity},
            { UnitType.UT_Piping_Viscosity, ParameterType.PipingViscosity},
            { UnitType.UT_PipeSize, ParameterType.PipeSize},
            { UnitType.UT_Piping_Roughness, ParameterType.PipingRoughness},

            /*Structural Group*/
            { UnitType.UT_Stress, ParameterType.Stress},
            { UnitType.UT_UnitWeight, ParameterType.UnitWeight},
            { UnitType.UT_ThermalExpansion, ParameterType.ThermalExpansion},
            { UnitType.UT_LinearMoment, ParameterType.LinearMoment},
            { UnitType.UT_ForcePerLength, ParameterType.ForcePerLength},
            { UnitType.UT_ForceLengthPerAngle, ParameterType.ForceLengthPerAngle},
            { UnitType.UT_LinearForcePerLength, ParameterType.LinearForcePerLength},
            { UnitType.UT_LinearForceLengthPerAngle, ParameterType.LinearForceLengthPerAngle},
            { UnitType.UT_AreaForcePerLength, ParameterType.AreaForcePerLength},

            /*Piping Group*/
            { UnitType.UT_Piping_Volume, ParameterType.PipingVolume},

            /*HVAC Group*/
            { UnitType.UT_HVAC_Viscosity, ParameterType.HVACViscosity},
            { UnitType.UT_HVAC_CoefficientOfHeatTransfer, ParameterType.HVACCoefficientOfHeatTransfer},
            { UnitType.UT_HVAC_Airflow_Density, ParameterType.HVACAirflowDensity},

            /*Common Group*/
            { UnitType.UT_Slope, ParameterType.Slope},

            /*HVAC Group*/
            { UnitType.UT_HVAC_Cooling_Load, ParameterType.HVACCoolingLoad},
            { UnitType.UT_HVAC_Cooling_Load_Divided_By_Area, ParameterType.HVACCoolingLoadDividedByArea},
            { UnitType.UT_HVAC_Cooling_Load_Divided_By_Volume, ParameterType.HVACCoolingLoadDividedByVolume},
            { UnitType.UT_HVAC_Heating_Load, ParameterType.HVACHeatingLoad},
            { UnitType.UT_HVAC_Heating_Load_Divided_By_Area, ParameterType.HVACHeatingLoadDividedByArea},
            { UnitType.UT_HVAC_Heating_Load_Divided_By_Volume, ParameterType.HVACHeatingLoadDividedByVolume},
            { UnitType.UT_HVAC_Airflow_Divided_By_Volume, ParameterType.HVACAirflowDividedByVolume},
            { UnitType.UT_HVAC_Airflow_Divided_By_Cooling_Load, ParameterType.HVACAirflowDividedByCoolingLoad},
            { UnitType.UT_HVAC_Area_Divided_By_Cooling_Load, ParameterType.HVACAreaDividedByCoolingLoad},
            { UnitType.UT_WireSize, ParameterType.WireSize},

            /*Common Group*/
            { UnitType.UT_HVAC_Slope, ParameterType.HVACSlope},

            /*Piping Group*/
            { UnitType.UT_Piping_Slope, ParameterType.PipingSlope},

            /*Common Group*/
            { UnitType.UT_Currency, ParameterType.Currency},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Efficacy, ParameterType.ElectricalEfficacy},
            { UnitType.UT_Electrical_Wattage, ParameterType.ElectricalWattage},
            { UnitType.UT_Color_Temperature, ParameterType.ColorTemperature},

            /*Common Group*/
            { UnitType.UT_DecSheetLength, ParameterType.Length},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Luminous_Intensity, ParameterType.ElectricalLuminousIntensity},
            { UnitType.UT_Electrical_Luminance, ParameterType.ElectricalLuminance},

            /*HVAC Group*/
            { UnitType.UT_HVAC_Area_Divided_By_Heating_Load, ParameterType.HVACAreaDividedByHeatingLoad},
            { UnitType.UT_HVAC_Factor, ParameterType.HVACFactor},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Temperature, ParameterType.ElectricalTemperature},
            { UnitType.UT_Electrical_CableTraySize, ParameterType.ElectricalCableTraySize},
            { UnitType.UT_Electrical_ConduitSize, ParameterType.ElectricalConduitSize},

            /*Structural Group*/
            { UnitType.UT_Reinforcement_Volume, ParameterType.ReinforcementVolume},
            { UnitType.UT_Reinforcement_Length, ParameterType.ReinforcementLength},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Demand_Factor, ParameterType.ElectricalDemandFactor},

            /*HVAC Group*/
            { UnitType.UT_HVAC_DuctInsulationThickness, ParameterType.HVACDuctInsulationThickness},
            { UnitType.UT_HVAC_DuctLiningThickness, ParameterType.HVACDuctLiningThickness},

            /*Piping Group*/
            { UnitType.UT_PipeInsulationThickness, ParameterType.PipeInsulationThickness},

            /*HVAC Group*/
            { UnitType.UT_HVAC_ThermalResistance, ParameterType.HVACThermalResistance},
            { UnitType.UT_HVAC_ThermalMass, ParameterType.HVACThermalMass},

            /*Structural Group*/
            { UnitType.UT_Acceleration, ParameterType.Acceleration},
            { UnitType.UT_Bar_Diameter, ParameterType.BarDiameter},
            { UnitType.UT_Crack_Width, ParameterType.CrackWidth},
            { UnitType.UT_Displacement_Deflection, ParameterType.DisplacementDeflection},
            { UnitType.UT_Energy, ParameterType.Energy},
            { UnitType.UT_Structural_Frequency, ParameterType.StructuralFrequency},
            { UnitType.UT_Mass, ParameterType.Mass},
            { UnitType.UT_Mass_per_Unit_Length, ParameterType.MassPerUnitLength},
            { UnitType.UT_Moment_of_Inertia, ParameterType.MomentOfInertia},
            { UnitType.UT_Surface_Area, ParameterType.SurfaceArea},
            { UnitType.UT_Period, ParameterType.Period},
            { UnitType.UT_Pulsation, ParameterType.Pulsation},
            { UnitType.UT_Reinforcement_Area, ParameterType.ReinforcementArea},
            { UnitType.UT_Reinforcement_Area_per_Unit_Length, ParameterType.ReinforcementAreaPerUnitLength},
            { UnitType.UT_Reinforcement_Cover, ParameterType.ReinforcementCover},
            { UnitType.UT_Reinforcement_Spacing, ParameterType.ReinforcementSpacing},
            { UnitType.UT_Rotation, ParameterType.Rotation},
            { UnitType.UT_Section_Area, ParameterType.SectionArea},
            { UnitType.UT_Section_Dimension, ParameterType.SectionDimension},
            { UnitType.UT_Section_Modulus, ParameterType.SectionModulus},
            { UnitType.UT_Section_Property, ParameterType.SectionProperty},
            { UnitType.UT_Structural_Velocity, ParameterType.StructuralVelocity},
            { UnitType.UT_Warping_Constant, ParameterType.WarpingConstant},
            { UnitType.UT_Weight, ParameterType.Weight},
            { UnitType.UT_Weight_per_Unit_Length, ParameterType.WeightPerUnitLength},

            /*Energy Group*/
            { UnitType.UT_HVAC_ThermalConductivity, ParameterType.HVACThermalConductivity},
            { UnitType.UT_HVAC_SpecificHeat, ParameterType.HVACSpecificHeat},
            { UnitType.UT_HVAC_SpecificHeatOfVaporization, ParameterType.HVACSpecificHeatOfVaporization},
            { UnitType.UT_HVAC_Permeability, ParameterType.HVACPermeability},

            /*Electrical Group*/
            { UnitType.UT_Electrical_Resistivity, ParameterType.ElectricalResistivity},

            /*Common Group*/
            { UnitType.UT_MassDensity, ParameterType.MassDensity},

            /*Structural Group*/
            { UnitType.UT_MassPerUnitArea, ParameterType.MassPerUnitArea},

            /*Piping Group*/
            { UnitType.UT_Pipe_Dimension, ParameterType.Length},
            { UnitType.UT_PipeMass, ParameterType.Mass},
            { UnitType.UT_PipeMassPerUnitLength, ParameterType.MassPerUnitLength},
        };

        /// <summary>
        /// Returns the Revit Catalog entry for the <see cref="UnitType"/>
        /// </summary>
        /// <param name="unitType">A <see cref="UnitType"/> value</param>
        /// <param name="catalogString">The catalog string for the unit type</param>
        /// <returns></returns>
        public static bool TryGetCatalogString(this UnitType unitType, out string catalogString)
        {
            // Reads _utToCatalog directly, so the result is true only for keys listed in that
            // table. On a miss catalogString is set to null, the default for string, and false is
            // returned. UT_Undefined has no entry, so it always returns false here. Several keys
            // share one text: UT_Length, UT_SheetLength and UT_DecSheetLength all give "LENGTH",
            // UT_Angle and UT_SiteAngle give "ANGLE", and the five scale types plus UT_Number give
            // "OTHER". The catalog text alone therefore does not identify which of those unit
            // types it came from.
            return _utToCatalog.TryGetValue(unitType, out catalogString);
        }

        /// <summary>
        /// Returns the <see cref="UnitGroup"/> value for the given <see cref="UnitType"/>
        /// </summary>
        /// <param name="unitType">A <see cref="UnitType"/> value</param>
        /// <param name="group">The <see cref="UnitGroup"/> result</param>
        /// <returns></returns>
        public static bool TryGetGroup(this UnitType unitType, out UnitGroup group)
        {
            // Reads _utGroups directly. A unit type not listed there returns false, and group is
            // left at default(UnitGroup), the enum's zero value, which the caller should not treat
            // as a real group. The groups here are not derived from the UT_ name prefix.
            // UT_HVAC_Energy, UT_HVAC_Permeability and UT_HVAC_ThermalMass all carry an HVAC
            // prefix yet report Energy, so callers that branch on the group get the table's
            // answer, not the name's.
            return _utGroups.TryGetValue(unitType, out group);
        }

        /// <summary>
        /// Returns the <see cref="UnitType"/> value for a matching UnitType catalog string
        /// </summary>
        /// <param name="catalogString">A UnitType catalog string</param>
        /// <param name="unitType">A resulting <see cref="UnitType"/> value</param>
        /// <returns></returns>
        public static bool TryGetUnitTypeFromCatalogString(this string catalogString, out UnitType unitType)
        {
            // Scans every pair in _utToCatalog and keeps the keys whose text equals the input
            // after upper-casing with invariant culture. String.Equals here is ordinal and
            // case-sensitive, and the stored texts are all upper case, so the upper-casing is what
            // makes the match ignore case: "hvac_power" becomes "HVAC_POWER" and finds
            // UT_HVAC_Power. Spaces are not trimmed, so " LENGTH" finds nothing. ToUpperInvariant
            // runs once per table entry, and the whole query runs when ToList is called. A null
            // catalogString, which an extension method still accepts, throws
            // NullReferenceException at that point rather than returning false.
            var unitTypes = _utToCatalog?
                .Where(u => u.Value.Equals(catalogString.ToUpperInvariant()))
                .Select(x => x.Key)
                .ToList();

            // A match is reported when at least one key had equal text; the null test only matters
            // when the table reference itself is null. A text shared by several keys still counts
            // as a single success, so this flag says only that the text is known, not that it
            // names one unit type.
            var exists = unitTypes != null && unitTypes.Any();

            // When several keys share a text, the first one in the dictionary's enumeration order
            // is returned. Dictionary does not document that order, so for "LENGTH" the result is
            // one of UT_SheetLength, UT_DecSheetLength or UT_Length, and for "OTHER" one of the
            // scale types or UT_Number. A round trip through TryGetCatalogString and this method
            // can therefore yield a different unit type than the one it started from. On no match
            // the out value is UT_Undefined, a value that has no catalog entry and so can never be
            // a real result of this lookup.
            unitType = exists ? unitTypes.FirstOrDefault() : UnitType.UT_Undefined;

            // Returns true only when a matching text was found. Callers should test this result,
            // not compare unitType with UT_Undefined, because the out value carries no success
            // information beyond what this flag already reports.
            return exists;
        }

        /// <summary>
        /// Returns the <see cref="ParameterType"/> value for the given <see cref="UnitType"/>
        /// </summary>
        /// <param name="unitType">A <see cref="UnitType"/> value</param>
        /// <param name="parameterType">The <see cref="ParameterType"/> result</param>
        /// <returns></returns>
        public static bool TryGetParameterType(this UnitType unitType, out ParameterType parameterType)
        {
            // A miss returns false and leaves parameterType at default(ParameterType), whatever
            // that enum's zero member is. The three temperature difference types (HVAC, piping and
            // electrical) have catalog text and a group but no entry in _parameterTypes, so this
            // method returns false for them. The mapping is many to one: UT_Length,
            // UT_SheetLength, UT_DecSheetLength and UT_Pipe_Dimension all give Length, and the
            // five scale types and UT_Number all give Number. A ParameterType therefore cannot be
            // turned back into a single UnitType from this table.
            return _parameterTypes.TryGetValue(unitType, out parameterType);
        }
    }
}
